// Stand-in for NGUI's TweenOrthoSize: tweens the orthographic size of the camera beside it.
using UnityEngine;

public class TweenOrthoSize : UITweener
{
    public float from = 1f;
    public float to = 1f;

    public float value
    {
        get
        {
            Camera cam = GetComponent<Camera>();
            return cam != null ? cam.orthographicSize : 0f;
        }
        set
        {
            Camera cam = GetComponent<Camera>();
            if (cam != null)
            {
                cam.orthographicSize = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }
}
