using UnityEngine;
using UnityEngine.UI;

// Tweens the fill amount of the Image it sits on.
public class TweenImageFill : UITweener
{
    public float from = 0f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Image img = GetComponent<Image>();
        if (img != null)
        {
            img.fillAmount = Mathf.Lerp(from, to, factor);
        }
    }
}
