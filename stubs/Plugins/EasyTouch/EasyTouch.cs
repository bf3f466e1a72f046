// Stand-in for EasyTouch 5 (HedgehogTeam): turns mouse button 0 and touches into touch, double-tap and swipe events.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HedgehogTeam.EasyTouch
{
    // Put on one object of the scene; each frame it reads Input and raises the static events.
    public class EasyTouch : MonoBehaviour
    {
        public static event Action<Gesture> On_TouchStart;
        public static event Action<Gesture> On_TouchDown;
        public static event Action<Gesture> On_TouchUp;
        public static event Action<Gesture> On_DoubleTap;
        public static event Action<Gesture> On_SwipeEnd;

        // A release further than this (pixels) from the start is a swipe, else a tap.
        const float SwipeTolerance = 15f;
        // A short tap starting this soon (seconds) after the last tap ended, this near it (pixels), is a double tap.
        const float DoubleTapTime = 0.3f;
        const float DoubleTapDistance = 40f;

        // The layers a touch can pick (the scene's setting; every layer but Ignore Raycast when not set).
        public int pickableLayers2D = Physics2D.DefaultRaycastLayers;

        class Finger
        {
            public Vector2 startPosition;
            public Vector2 position;
            public float startTime;
            public bool doubleTap;
        }

        readonly Dictionary<int, Finger> fingers = new Dictionary<int, Finger>();
        readonly Dictionary<int, Vector2> pressed = new Dictionary<int, Vector2>();
        readonly List<int> ended = new List<int>();
        float clock;
        float lastTapTime = float.NegativeInfinity;
        Vector2 lastTapPosition;

        void Update()
        {
            clock += Time.unscaledDeltaTime;
            ReadInput();

            ended.Clear();
            foreach (KeyValuePair<int, Finger> pair in fingers)
            {
                if (!pressed.ContainsKey(pair.Key)) ended.Add(pair.Key);
            }
            foreach (int id in ended)
            {
                Finger finger = fingers[id];
                fingers.Remove(id);
                Release(finger);
            }

            foreach (KeyValuePair<int, Vector2> pair in pressed)
            {
                Finger finger;
                if (fingers.TryGetValue(pair.Key, out finger))
                {
                    finger.position = pair.Value;
                    Raise(On_TouchDown, finger);
                }
                else
                {
                    finger = new Finger();
                    finger.startPosition = pair.Value;
                    finger.position = pair.Value;
                    finger.startTime = clock;
                    finger.doubleTap = clock - lastTapTime <= DoubleTapTime
                        && Vector2.Distance(pair.Value, lastTapPosition) <= DoubleTapDistance;
                    fingers.Add(pair.Key, finger);
                    Raise(On_TouchStart, finger);
                }
            }
        }

        // The fingers held down this frame: the touches, or else mouse button 0 as finger 0.
        void ReadInput()
        {
            pressed.Clear();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
                    {
                        pressed[touch.fingerId] = touch.position;
                    }
                    else if (fingers.ContainsKey(touch.fingerId))
                    {
                        fingers[touch.fingerId].position = touch.position;
                    }
                }
            }
            else if (Input.GetMouseButton(0))
            {
                pressed[0] = Input.mousePosition;
            }
            else if (fingers.ContainsKey(0))
            {
                fingers[0].position = Input.mousePosition;
            }
        }

        void Release(Finger finger)
        {
            Raise(On_TouchUp, finger);
            if (Vector2.Distance(finger.position, finger.startPosition) > SwipeTolerance)
            {
                Raise(On_SwipeEnd, finger);
            }
            else if (finger.doubleTap && clock - finger.startTime <= DoubleTapTime)
            {
                lastTapTime = float.NegativeInfinity;
                Raise(On_DoubleTap, finger);
            }
            else if (clock - finger.startTime <= DoubleTapTime) // a long press is no tap
            {
                lastTapTime = clock;
                lastTapPosition = finger.position;
            }
        }

        void Raise(Action<Gesture> handler, Finger finger)
        {
            if (handler == null) return;
            Gesture gesture = new Gesture();
            gesture.swipeVector = finger.position - finger.startPosition;
            gesture.actionTime = clock - finger.startTime;
            gesture.pickedObject = Pick(finger.position);
            handler(gesture);
        }

        // The object whose 2D collider lies under the screen point, seen through the main camera.
        GameObject Pick(Vector2 screenPosition)
        {
            Camera cam = Camera.main;
            if (cam == null) return null;
            Vector2 point = cam.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
            RaycastHit2D hit = Physics2D.Raycast(point, Vector2.zero, Mathf.Infinity, pickableLayers2D);
            return hit.collider != null ? hit.collider.gameObject : null;
        }
    }

    public class Gesture
    {
        public Vector2 swipeVector;
        public float actionTime;
        public GameObject pickedObject;
    }
}
