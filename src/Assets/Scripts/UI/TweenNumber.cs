using UnityEngine;
using UnityEngine.UI;

// Counts the Text it sits on from one whole number to another.
public class TweenNumber : UITweener
{
    public float from = 0f;
    public float to = 0f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Text txt = GetComponent<Text>();
        if (txt != null)
        {
            float val = from + (to - from) * factor;
            txt.text = (factor >= 1f ? Mathf.FloorToInt(to) : Mathf.RoundToInt(val)).ToString();
        }
    }
}
