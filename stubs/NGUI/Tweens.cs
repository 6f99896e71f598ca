// Stands in for NGUI's tweens (UITweener, TweenPosition, TweenAlpha, TweenScale, TweenColor) and the old
// IgnoreTimeScale base: tweens run over the engine's frames (Time.deltaTime) and report when they finish.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
    /// <summary>This frame's real delta.</summary>
    protected float UpdateRealTimeDelta()
    {
        return Time.unscaledDeltaTime;
    }
}

/// <summary>
/// Moves tweenFactor from 0 to 1 over `duration` seconds after `delay` (back to 0 after PlayReverse) and hands
/// the eased factor to OnUpdate each frame. Style Once: at the end the tween disables itself, sends
/// callWhenFinished to eventReceiver (with the tween as argument) and runs the SetOnFinished delegate.
/// PingPong goes back and forth forever.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }

    public enum Style { Once, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public float tweenFactor;
    public GameObject eventReceiver;
    public string callWhenFinished;

    readonly List<EventDelegate> onFinished = new List<EventDelegate>();
    int direction = 1;
    float waited;

    /// <summary>Sets the value for the eased factor (0 = start, 1 = end).</summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>
    /// The common part of the static Begin forms: reuses the object's tween of that type (else adds one) and
    /// starts it afresh: forward from factor 0, no delay, no callbacks (callers set them after Begin).
    /// </summary>
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T tween = go.GetComponent<T>();
        if (tween == null) tween = go.AddComponent<T>();
        tween.duration = duration;
        tween.delay = 0f;
        tween.waited = 0f;
        tween.tweenFactor = 0f;
        tween.direction = 1;
        tween.eventReceiver = null;
        tween.callWhenFinished = null;
        tween.onFinished.Clear();
        tween.enabled = true;
        return tween;
    }

    /// <summary>For a Begin with no duration: jumps to the end at once (no callbacks).</summary>
    protected void EndAtOnce()
    {
        tweenFactor = 1f;
        Sample(1f, true);
        enabled = false;
    }

    public void SetOnFinished(EventDelegate.Callback callback)
    {
        onFinished.Clear();
        onFinished.Add(new EventDelegate(callback));
    }

    public void PlayReverse()
    {
        direction = -1;
        enabled = true;
    }

    public void ResetToBeginning()
    {
        waited = 0f;
        tweenFactor = direction < 0 ? 1f : 0f;
        Sample(tweenFactor, false);
    }

    protected virtual void Update()
    {
        float dt = Time.deltaTime;
        if (waited < delay)
        {
            waited += dt;
            if (waited < delay) return;
            dt = waited - delay;
        }
        tweenFactor += (duration > 0f ? dt / duration : 1f) * direction;
        bool finished = false;
        if (style == Style.PingPong)
        {
            if (tweenFactor > 1f)
            {
                tweenFactor = 2f - tweenFactor;
                direction = -1;
            }
            else if (tweenFactor < 0f)
            {
                tweenFactor = -tweenFactor;
                direction = 1;
            }
            tweenFactor = Mathf.Clamp01(tweenFactor);
        }
        else if (direction > 0 ? tweenFactor >= 1f : tweenFactor <= 0f)
        {
            tweenFactor = Mathf.Clamp01(tweenFactor);
            finished = true;
        }
        Sample(tweenFactor, finished);
        if (finished) Finish();
    }

    void Sample(float factor, bool isFinished)
    {
        float f = factor;
        switch (method)
        {
            case Method.EaseIn: f = 1f - MathF.Sin(0.5f * MathF.PI * (1f - factor)); break;
            case Method.EaseOut: f = MathF.Sin(0.5f * MathF.PI * factor); break;
            case Method.EaseInOut: f = factor - MathF.Sin(2f * MathF.PI * factor) / (2f * MathF.PI); break;
        }
        OnUpdate(f, isFinished);
    }

    /// <summary>The callbacks may Begin this tween again; it is disabled before they run.</summary>
    void Finish()
    {
        enabled = false;
        List<EventDelegate> done = new List<EventDelegate>(onFinished);
        if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
            eventReceiver.SendMessage(callWhenFinished, this);
        EventDelegate.Execute(done);
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from + (to - from) * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        if (duration <= 0f) tween.EndAtOnce();
        return tween;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one, to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from + (to - from) * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        if (duration <= 0f) tween.EndAtOnce();
        return tween;
    }
}

/// <summary>Tweens the alpha of the object's widget (else of the first widget below it).</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f, to = 1f;

    float own = 1f;

    float value
    {
        get
        {
            UIWidget w = NGUITools.WidgetOf(gameObject);
            return w != null ? w.alpha : own;
        }
        set
        {
            own = value;
            UIWidget w = NGUITools.WidgetOf(gameObject);
            if (w != null) w.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        tween.from = tween.value;
        tween.to = alpha;
        if (duration <= 0f) tween.EndAtOnce();
        return tween;
    }
}

/// <summary>Tweens the colour of the object's widget (else of the first widget below it).</summary>
public class TweenColor : UITweener
{
    public Color from = Color.white, to = Color.white;

    Color own = Color.white;

    Color value
    {
        get
        {
            UIWidget w = NGUITools.WidgetOf(gameObject);
            return w != null ? w.color : own;
        }
        set
        {
            own = value;
            UIWidget w = NGUITools.WidgetOf(gameObject);
            if (w != null) w.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor tween = Begin<TweenColor>(go, duration);
        tween.from = tween.value;
        tween.to = color;
        if (duration <= 0f) tween.EndAtOnce();
        return tween;
    }

    /// <summary>The game's NGUI variant with gradient options; no gradient is drawn here, so only the colour tweens.</summary>
    public static TweenColor Begin(GameObject go, float duration, Color color, bool gradient, UIButtonColor.GradientColorMode gradientMode)
    {
        return Begin(go, duration, color);
    }
}
