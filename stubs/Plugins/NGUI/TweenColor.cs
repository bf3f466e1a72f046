// Stand-in for NGUI's TweenColor: tweens a UI Graphic's or a SpriteRenderer's colour; with neither, only its value.
using UnityEngine;
using UnityEngine.UI;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    Color color = Color.white;

    public Color value
    {
        get
        {
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                return graphic.color;
            }
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                return sprite.color;
            }
            // With neither component, only this field keeps the colour; NGUI's TweenColor tints an
            // NGUI widget instead.
            return color;
        }
        set
        {
            color = value;
            Graphic graphic = GetComponent<Graphic>();
            if (graphic != null)
            {
                graphic.color = value;
                return;
            }
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                sprite.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float f = Mathf.Clamp(factor, 0f, 1f);
        value = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
    }
}
