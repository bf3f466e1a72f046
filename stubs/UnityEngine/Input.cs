// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase: the state the host sets, read per frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_LastHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
        private static bool s_Mouse, s_LastMouse, s_MouseDown, s_MouseUp;
        private static Touch[] s_Touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_Down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_Up.Contains(key);
        }

        /// <summary>
        /// Only the left button (0) is tracked in this stub, and any other button number always
        /// gives false; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_Mouse;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_MouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && s_MouseUp;
        }

        public static int touchCount
        {
            get { return s_Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_Touches[index];
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_Touches.Clone(); }
        }

        internal static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                s_Held.Add(key);
            }
            else
            {
                s_Held.Remove(key);
            }
        }

        internal static void SetMouse(Vector3 position, bool button0Down)
        {
            mousePosition = position;
            s_Mouse = button0Down;
        }

        internal static void SetTouches(Touch[] touches)
        {
            s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        // Presses and releases since the last frame become this frame's Down/Up.
        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (KeyCode k in s_Held)
            {
                if (!s_LastHeld.Contains(k))
                {
                    s_Down.Add(k);
                }
            }
            foreach (KeyCode k in s_LastHeld)
            {
                if (!s_Held.Contains(k))
                {
                    s_Up.Add(k);
                }
            }
            s_LastHeld.Clear();
            s_LastHeld.UnionWith(s_Held);
            s_MouseDown = s_Mouse && !s_LastMouse;
            s_MouseUp = !s_Mouse && s_LastMouse;
            s_LastMouse = s_Mouse;
        }

        // A touch that began or moved holds still next frame unless told otherwise; an ended one is gone.
        internal static void EndFrame()
        {
            List<Touch> next = new List<Touch>();
            foreach (Touch t in s_Touches)
            {
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    continue;
                }
                Touch held = t;
                held.phase = TouchPhase.Stationary;
                held.deltaPosition = Vector2.zero;
                next.Add(held);
            }
            s_Touches = next.ToArray();
        }

        internal static void Reset()
        {
            s_Held.Clear();
            s_LastHeld.Clear();
            s_Down.Clear();
            s_Up.Clear();
            s_Mouse = s_LastMouse = s_MouseDown = s_MouseUp = false;
            mousePosition = Vector3.zero;
            s_Touches = new Touch[0];
        }
    }
}
