/*
 * Scales an object by a curve each frame. Begin reuses or adds the object's component and restarts
 * it with the type's curve. Update then scales the base vector until the curve's last key,
 * disables itself and sends the finish message.
 */
using System;
using UnityEngine;

/// <summary>
/// Scales an object by its type's curve from SlotTweenManager, then sends functionName to
/// eventReciever.
/// </summary>
public class SlotTweenScale : MonoBehaviour
{
    public GameObject eventReciever;
    public string functionName;

    AnimationCurve curve;
    Vector3 scale;
    float time;
    float duration;

    public static SlotTweenScale Begin(GameObject go, ETweenType type, Vector3 scale)
    {
        SlotTweenScale tween = go.GetComponent<SlotTweenScale>();
        if (tween == null)
        {
            tween = go.AddComponent<SlotTweenScale>();
        }
        tween.curve = SlotTweenManager.get_curve(type);
        tween.scale = scale;
        tween.time = 0;
        // The tween runs until the curve's last key, e.g. 0.25 s for window_show.
        tween.duration = tween.curve.keys[tween.curve.keys.Length - 1].time;
        // Begin clears the receiver, so callers set eventReciever and functionName after it
        // returns.
        tween.eventReciever = null;
        tween.functionName = null;
        tween.enabled = true;
        return tween;
    }

    void Update()
    {
        time += Time.deltaTime;
        // Clamping holds the last frame at the curve's end value, e.g. 0 for window_hide.
        transform.localScale = scale * curve.Evaluate(Math.Min(time, duration));
        if (time >= duration)
        {
            enabled = false;
            if (eventReciever != null && !string.IsNullOrEmpty(functionName))
            {
                eventReciever.SendMessage(functionName);
            }
        }
    }
}
