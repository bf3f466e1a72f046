// Stand-in for NGUI's TweenAlpha: tweens a CanvasGroup's alpha, else a UI Graphic's or a SpriteRenderer's colour alpha.
using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float alpha = 1f;

    public float value
    {
        get
        {
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                return group.alpha;
            }
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                return graphic.color.a;
            }
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                return sprite.color.a;
            }
            // With none of the three components, only this field keeps the alpha; NGUI's
            // TweenAlpha fades an NGUI widget or panel instead.
            return alpha;
        }
        set
        {
            alpha = value;
            CanvasGroup group = GetComponent<CanvasGroup>();
            if (group != null)
            {
                group.alpha = value;
                return;
            }
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                Color c = graphic.color;
                c.a = value;
                graphic.color = c;
                return;
            }
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                Color c = sprite.color;
                c.a = value;
                sprite.color = c;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }
}
