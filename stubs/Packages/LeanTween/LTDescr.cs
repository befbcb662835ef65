// Stand-in for LTDescr (LeanTween): one running tween, with its fluent setters.
using System;
using UnityEngine;
using V4 = System.Numerics.Vector4;

/// <summary>
/// One tween: reads its start value when it begins (after any delay), moves toward its end
/// value with its ease each frame, then calls onComplete.
/// </summary>
public class LTDescr
{
    internal GameObject target;
    internal bool hasTarget;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool paused;
    internal bool started;
    internal bool useUnscaled;
    internal V4 from;
    internal V4 to;
    internal Func<V4> getFrom;
    internal Action<V4> set;
    private LeanTweenType ease = LeanTweenType.linear;
    private AnimationCurve curve;
    private Action onComplete;
    private Action<float> onUpdateFloat;
    private Action<Vector2> onUpdateVector2;
    private Action<Vector3> onUpdateVector3;
    private Action<Color> onUpdateColor;

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setEase(AnimationCurve easeCurve)
    {
        ease = LeanTweenType.animationCurve;
        curve = easeCurve;
        return this;
    }

    public LTDescr setEaseInCubic() => setEase(LeanTweenType.easeInCubic);

    public LTDescr setEaseInExpo() => setEase(LeanTweenType.easeInExpo);

    public LTDescr setEaseOutBounce() => setEase(LeanTweenType.easeOutBounce);

    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);

    public LTDescr setIgnoreTimeScale(bool useUnScaledTime)
    {
        useUnscaled = useUnScaledTime;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    public LTDescr setOnUpdate(Action<float> onUpdate)
    {
        onUpdateFloat = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector2> onUpdate)
    {
        onUpdateVector2 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Vector3> onUpdate)
    {
        onUpdateVector3 = onUpdate;
        return this;
    }

    public LTDescr setOnUpdate(Action<Color> onUpdate)
    {
        onUpdateColor = onUpdate;
        return this;
    }

    /// <summary>Advances by one frame; true when the tween is over (finished or its object destroyed).</summary>
    internal bool Step()
    {
        if (hasTarget && target == null)
        {
            return true;
        }
        if (paused)
        {
            return false;
        }
        float dt = useUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        if (delay > 0f)
        {
            delay -= dt;
            if (delay > 0f)
            {
                return false;
            }
            dt = -delay;
            delay = 0f;
        }
        if (!started)
        {
            started = true;
            if (getFrom != null)
            {
                from = getFrom();
            }
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Math.Min(passed / time, 1f);
        V4 value = V4.Lerp(from, to, Ease(ratio));
        set?.Invoke(value);
        onUpdateFloat?.Invoke(value.X);
        onUpdateVector2?.Invoke(new Vector2(value.X, value.Y));
        onUpdateVector3?.Invoke(new Vector3(value.X, value.Y, value.Z));
        onUpdateColor?.Invoke(new Color(value.X, value.Y, value.Z, value.W));
        if (ratio < 1f)
        {
            return false;
        }
        onComplete?.Invoke();
        return true;
    }

    private float Ease(float t)
    {
        switch (ease)
        {
            case LeanTweenType.linear:
                return t;
            case LeanTweenType.easeInQuad:
                return t * t;
            case LeanTweenType.easeOutQuad:
                return t * (2f - t);
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            case LeanTweenType.easeInCubic:
                return t * t * t;
            case LeanTweenType.easeOutCubic:
                return (t - 1f) * (t - 1f) * (t - 1f) + 1f;
            case LeanTweenType.easeInOutCubic:
                return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
            case LeanTweenType.easeInExpo:
                return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1f));
            case LeanTweenType.easeOutExpo:
                return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeOutBack:
                return 1f + 2.70158f * (t - 1f) * (t - 1f) * (t - 1f) + 1.70158f * (t - 1f) * (t - 1f);
            case LeanTweenType.easeOutBounce:
                return BounceOut(t);
            case LeanTweenType.easeInOutBounce:
                return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
            case LeanTweenType.easeOutElastic:
                return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3) + 1);
            case LeanTweenType.animationCurve:
                return curve != null ? curve.Evaluate(t) : t;
            // Any ease type without its own case here, such as the sine, quart or quint types,
            // falls back to the smoothstep curve t * t * (3 - 2t), unlike LeanTween, which gives
            // each of those types its own curve.
            default:
                return t * t * (3f - 2f * t);
        }
    }

    private static float BounceOut(float t)
    {
        if (t < 1f / 2.75f)
        {
            return 7.5625f * t * t;
        }
        if (t < 2f / 2.75f)
        {
            t -= 1.5f / 2.75f;
            return 7.5625f * t * t + 0.75f;
        }
        if (t < 2.5f / 2.75f)
        {
            t -= 2.25f / 2.75f;
            return 7.5625f * t * t + 0.9375f;
        }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }
}
