/*
 * Keeps one persistent input hub that forwards Escape, F2 and F3 to whichever handler takes them
 * first, and wraps Unity's mouse and key queries behind the static isKeysEnabled switch.
 * ProcessKey tries open forms from the top of GUIManager's stack down, then GUIManager, then
 * GameManager.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoBehaviour 
{
    public static InputManager instance;
    public List<RectTransform> inputBlockedAreas;
    public static bool isKeysEnabled = true;

    #region UNITY

    void Awake()
    {
        if(instance != null)
        {
            // A second copy destroys itself and returns before it can replace the kept instance.
            DestroyImmediate(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);

        isKeysEnabled = true;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (GetKeyDown(KeyCode.Escape))
        {
            ProcessKey(KeyCode.Escape);
        }
        if (GetKeyDown(KeyCode.F2))
        {
            ProcessKey(KeyCode.F2);
        }
        if (GetKeyDown(KeyCode.F3))
        {
            ProcessKey(KeyCode.F3);
        }
    }

#endregion

    public bool ProcessKey(KeyCode key)
    {
        if (GUIManager.instance != null)
        {
            if (GUIManager.instance.formStack.Count > 0)
            {
                // Walks from the last form down, so the topmost open form gets the key first; the
                // first one to return true consumes it.
                for (int i = GUIManager.instance.formStack.Count - 1; i >= 0; --i)
                {
                    if (GUIManager.instance.formStack[i].ProcessKey(key))
                    {
                        return true;
                    }
                }
            }

            if (GUIManager.instance.ProcessKey(key))
            {
                return true;
            }
        }

        if (GameManager.instance != null)
        {
            if (GameManager.instance.ProcessKey(key))
            {
                return true;
            }
        }

        // Returns false when no handler takes the key, or when neither manager exists.
        return false;
    }

    public static Touch GetTouch(int index)
    {
        return Input.GetTouch(index);
    }

    public static bool GetMouseButton(int index)
    {
        // These read instance, so they rely on an InputManager already having woken.
        return (isKeysEnabled && !instance.isMouseInBlockedArea) ? Input.GetMouseButton(index) : false;
    }

    public static bool GetMouseButtonDown(int index)
    {
        return (isKeysEnabled && !instance.isMouseInBlockedArea) ? Input.GetMouseButtonDown(index) : false;
    }

    public static bool GetMouseButtonUp(int index)
    {
        return Input.GetMouseButtonUp(index);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return (isKeysEnabled && Input.GetKeyDown(key));
    }

    public bool isMouseInBlockedArea
    {
        get
        {
            return false;
        }
    }

    public bool isPointInRect(Vector2 point, RectTransform rect)
    {
        Rect screenRect = RectTransformToScreenSpace(rect);

        // Edges count as inside.
        if (point.x >= screenRect.x && point.x <= screenRect.x + screenRect.width &&
            point.y >= screenRect.y && point.y <= screenRect.y + screenRect.height)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Treats position as the rect's centre. For example, a 100x50 rect at lossyScale 2 becomes
    /// 200x100, and at position (400,300) it yields a Rect starting at (300,250).
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform rectT)
    {
        Vector2 vecSize = Vector2.Scale(rectT.rect.size, rectT.lossyScale);
        return new Rect((Vector2)rectT.position - (vecSize * 0.5f), vecSize);
    }
}
