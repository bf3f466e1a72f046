using UnityEngine;

// Tweens the height (sizeDelta.y) of the RectTransform it sits on.
public class TweenHeightU : UITweener
{
    public float from = 100f;
    public float to = 100f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        RectTransform rectT = GetComponent<RectTransform>();
        if (rectT != null)
        {
            Vector2 size = rectT.sizeDelta;
            size.y = from * (1f - factor) + to * factor;
            rectT.sizeDelta = size;
        }
    }
}
