using System;
using UnityEngine;

/// <summary>
/// Tweens a float from `from` to `to` (read every frame, so it may grow while running). Each update
/// hands the boxed value to ActionValue and sends customFunction with it; at the end
/// callWhenFinished goes to eventReceiver, which Begin sets to the tween's own object.
/// </summary>
public class TweenValue : UITweener
{
    public float from;
    public float to;
    public Transform target;
    public string customFunction;
    public Action<object> ActionValue;

    float value;

    public float Value
    {
        get { return value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from + (to - from) * factor;

        if (ActionValue != null)
            ActionValue(value);

        GameObject receiver = target != null ? target.gameObject : eventReceiver;
        if (receiver != null && !string.IsNullOrEmpty(customFunction))
            receiver.SendMessage(customFunction, value);
    }

    /// <summary>
    /// Restarts the object's TweenValue (else adds one) from its current value; ActionValue is kept.
    /// </summary>
    public static TweenValue Begin(GameObject go, float duration, float to)
    {
        TweenValue tween = Begin<TweenValue>(go, duration);
        tween.from = tween.value;
        tween.to = to;
        tween.eventReceiver = go;
        return tween;
    }
}
