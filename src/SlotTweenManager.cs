using UnityEngine;

/// <summary>
/// The scale curves of the game's own tweens: windows grow from 1% to full size and shrink to
/// nothing; a winning symbol pulses to 120% and back.
/// </summary>
public static class SlotTweenManager
{
    public static AnimationCurve get_curve(ETweenType type)
    {
        switch (type)
        {
            case ETweenType.window_show:
                return new AnimationCurve(new Keyframe(0f, 0.01f), new Keyframe(0.25f, 1f));
            case ETweenType.window_hide:
                return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.2f, 0f));
            default:
                return new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(0.3f, 1.2f), new Keyframe(0.6f, 1f));
        }
    }
}
