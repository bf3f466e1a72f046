using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Darkens everything outside a movable rectangular hole by sizing four panels around a target rect
/// in the parent's space. FocusOn sets a goal position and size, optionally converted from a world
/// point through the follow camera; Update eases the target toward them and re-lays the panels
/// whenever its anchored position or size changed. Hide fades out and drops tracking, and
/// OnFinishClose deactivates the object once the canvas group is fully transparent.
/// </summary>
public class BoxedMask : MonoBehaviour
{
    public TweenAlpha twnAlpha;
    public RectTransform target, left, right, top, bottom;
    private Rect parentRect;
    private bool inited;
    float tweenSpeed = 10f;

    private Vector2 oldPos, oldSize;
    private Vector3 _targetPos;

    Vector2 targetSize;
    Vector3 targetWorldPos;
    Transform targetTrans;

    Vector3 offset;
    Vector3 lastFocusedPos;
    Vector2 lastFocusedSize;

    bool trackWorldPosition;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Caches the parent rect once; all panel sizes assume the parent's centre is the local origin.
    /// </summary>
    public void Init()
    {
        inited = true;
        parentRect = GetComponent<RectTransform>().rect;
        targetPos = target.transform.position;
        targetSize = target.sizeDelta;
        UpdatePos();
    }

    // Update is called once per frame
    void Update()
    {
        if (targetTrans != null)
        {
            targetWorldPos = targetTrans.position;
        }

        // Lerping by deltaTime times 10 closes about a sixth of the gap per frame at 60 fps, so
        // the hole eases in instead of snapping.
        if (target.transform.position != targetPos)
        {
            target.transform.position = Vector3.Lerp(target.transform.position, targetPos,
                Time.deltaTime * tweenSpeed);
        }

        if (target.sizeDelta != targetSize)
        {
            target.sizeDelta = Vector2.Lerp(target.sizeDelta, targetSize, Time.deltaTime * tweenSpeed);
        }

        // oldPos and oldSize hold the last laid-out values, so panels are rebuilt only when
        // something changed.
        if (target.anchoredPosition != oldPos || target.sizeDelta != oldSize)
        {
            UpdatePos();
        }
    }

    /// <summary>
    /// Each panel spans from a parent edge to the hole's edge: with parent height 1000, target y =
    /// 100 and height 200, top gets 500 - 100 - 100 = 300 and bottom 500 + 100 - 100 = 500.
    /// </summary>
    void UpdatePos()
    {
        // UPDATE mask
        top.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            parentRect.height / 2f - target.localPosition.y - target.sizeDelta.y / 2f);
        bottom.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            parentRect.height / 2f + target.localPosition.y - target.sizeDelta.y / 2f);

        left.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            parentRect.width / 2f + target.localPosition.x - target.sizeDelta.x / 2f);
        left.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            target.sizeDelta.y);
        // Side panels are only as tall as the hole and share its vertical position, filling the
        // band between top and bottom.
        left.anchoredPosition = new Vector2(left.anchoredPosition.x, target.anchoredPosition.y);

        right.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal,
            parentRect.width / 2f - target.localPosition.x - target.sizeDelta.x / 2f);
        right.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
            target.sizeDelta.y);
        right.anchoredPosition = new Vector2(right.anchoredPosition.x, target.anchoredPosition.y);

        oldPos = target.anchoredPosition;
        oldSize = target.sizeDelta;
    }

    Vector3 targetPos
    {
        get
        {
            // While tracking, the screen point is recomputed on every read, so the hole follows a
            // moving object or camera.
            if (trackWorldPosition)
            {
                _targetPos = CameraFollow.instance.cam.WorldToScreenPoint(targetWorldPos);
            }

            // The offset is scaled by ConfigManager.sreenRate before being added.
            return _targetPos + offset * ConfigManager.sreenRate;
        }
        set
        {
            _targetPos = value;
            // Depth is dropped; only the screen-plane point is kept.
            _targetPos.z = 0f;
        }
    }

    public void FocusOn(Transform trans, Vector2 size, bool fromStart = true, bool trackWorldPos = true,
        Vector3 offset = new Vector3())
    {
        // Keeping the transform lets Update refresh targetWorldPos every frame.
        targetTrans = trans;
        FocusOn(trans.position, size, fromStart, trackWorldPos, offset);
    }

    public void FocusOn(Vector3 pos, Vector2 size, bool fromStart = true, bool trackWorldPos = true,
        Vector3 offset = new Vector3())
    {
        if (!inited)
        {
            Init();
        }

        this.offset = offset;

        trackWorldPosition = trackWorldPos;
        if (trackWorldPosition)
        {
            targetWorldPos = pos;
            pos = CameraFollow.instance.cam.WorldToScreenPoint(pos);
        }

        if (fromStart)
        {
            // Only a new position or size restarts the hole from full-parent size at the centre,
            // so refocusing on the same spot does not replay the shrink.
            if (pos != lastFocusedPos || size != lastFocusedSize)
            {
                target.anchoredPosition = Vector2.zero;
                target.sizeDelta = new Vector2(parentRect.width, parentRect.height);
            }
        }

        targetPos = pos;
        targetSize = size;

        lastFocusedPos = pos;
        lastFocusedSize = size;

        Show();
    }

    public void Show()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        twnAlpha.PlayForward();
    }

    public void Hide()
    {
        twnAlpha.PlayReverse();
        targetTrans = null;
        offset = new Vector3();
    }

    public void OnFinishClose()
    {
        if (GetComponent<CanvasGroup>().alpha <=0)
        {
        gameObject.SetActive(false);
    }
    }
}
