// Stands in for NGUI's EventDelegate, UIButtonColor, UIButton and UISlider: they hold state; a button runs its
// onClick delegates when clicked (OnClick) while enabled.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    public void Execute()
    {
        if (callback != null) callback();
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    /// <summary>Runs a copy of the list, so a delegate may change the list.</summary>
    internal static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray()) d.Execute();
    }
}

public class UIButtonColor : MonoBehaviour
{
    public enum State { Normal, Disabled }

    public enum GradientColorMode { None }

    public Color disabledColor = Color.gray;

    /// <summary>Nothing is drawn, so a state shows nowhere; the colours are the callers' to set.</summary>
    public void SetState(State value, bool instant) { }
}

public class UIButton : UIButtonColor
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool isOn = true;
    string normal;

    /// <summary>Follows the object's collider when it has one (as the clicks do), else its own flag.</summary>
    public bool isEnabled
    {
        get
        {
            if (!enabled) return false;
            Collider c = GetComponent<Collider>();
            return c != null ? c.enabled : isOn;
        }
        set
        {
            isOn = value;
            Collider c = GetComponent<Collider>();
            if (c != null) c.enabled = value;
        }
    }

    /// <summary>The sprite shown in the normal state; setting it shows it on this object's UISprite.</summary>
    public string normalSprite
    {
        get { return normal; }
        set
        {
            normal = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = value;
        }
    }

    public void OnClick()
    {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

public class UISlider : MonoBehaviour
{
    public UIWidget foregroundWidget;

    float current;

    public float value
    {
        get { return current; }
        set { current = Mathf.Clamp01(value); }
    }
}
