// Stand-in for NGUI's UITweener: a small working replacement for NGUI's tween family (timed over frames, styles, curve, finished callbacks).
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
    public bool ignoreTimeScale = true;
    public float delay = 0f;
    public float duration = 1f;

    Action finished;
    float factor;
    float direction = 1f;
    bool started;
    float delayLeft;

    // Position of the tween between its start (0) and its end (1), before the curve.
    public float tweenFactor
    {
        get { return factor; }
        set { factor = Mathf.Clamp(value, 0f, 1f); }
    }

    // Adds a method to call when a Once tween reaches its end.
    public void AddOnFinished(Action callback)
    {
        finished += callback;
    }

    // Replaces every finished callback with this one.
    public void SetOnFinished(Action callback)
    {
        finished = callback;
    }

    void OnDisable()
    {
        started = false;
    }

    void Update()
    {
        float delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;

        if (!started)
        {
            started = true;
            delayLeft = delay;
        }

        if (delayLeft > 0f)
        {
            delayLeft -= delta;
            if (delayLeft > 0f)
            {
                return;
            }
            delta = -delayLeft;
            delayLeft = 0f;
        }

        factor += direction * (duration > 0f ? delta / duration : 1f);

        if (style == Style.Loop)
        {
            if (factor > 1f || factor < 0f)
            {
                factor -= Mathf.Floor(factor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f)
            {
                factor = Mathf.Clamp(2f - factor, 0f, 1f);
                direction = -direction;
            }
            else if (factor < 0f)
            {
                factor = Mathf.Clamp(-factor, 0f, 1f);
                direction = -direction;
            }
        }
        else if ((direction > 0f && factor >= 1f) || (direction < 0f && factor <= 0f))
        {
            factor = Mathf.Clamp(factor, 0f, 1f);
            Sample(factor, true);
            enabled = false;
            if (finished != null)
            {
                finished();
            }
            return;
        }

        Sample(factor, false);
    }

    // Applies the curve to the factor and sets the tweened value.
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp(factor, 0f, 1f);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(val) : val, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        // Unlike NGUI, whose Play also runs an Update at once, the tween here first moves on the
        // next frame's Update.
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    // Puts the tween back to the start of its current direction (the delay counts again).
    public void ResetToBeginning()
    {
        started = false;
        factor = direction < 0f ? 1f : 0f;
        Sample(factor, false);
    }
}
