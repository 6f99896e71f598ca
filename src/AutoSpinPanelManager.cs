/*
 * Shows a panel of auto-spin choices that slides in and out with tweens, and starts auto-spin for
 * a chosen number of spins or until stopped. Static events from UISlotController block opening the
 * panel while a spin runs and count the spins down. When the count runs out, auto-spin is switched
 * off. The subscriptions made in Awake are removed in OnDestroy.
 */
using UnityEngine;

public class AutoSpinPanelManager : MonoBehaviour
{
    public Transform panel;

    BoxCollider boxCollider;

    /// <summary>
    /// Set to false when a spin starts and back to true on stop or cancel; OpenPanel does nothing
    /// while it is false.
    /// </summary>
    bool canShowPanel = true;

    /// <summary>
    /// Spins left of the chosen count; 0 while auto-spin runs until stopped or is off.
    /// </summary>
    int spinsLeft = 0;

    void Awake()
    {
        // These events are static and outlive this object, so each subscription is removed again
        // in OnDestroy.
        UISlotController.OnSpinCancelEvent += OnSpinCancelEvent;
        UISlotController.OnSpinEvent += OnSpinEvent;
        UISlotController.OnStopEvent += OnStopEvent;
        UISpinButton.OnAutoSpinModeEvent += OnAutoSpinModeEvent;
    }

    void OnSpinCancelEvent()
    {
        canShowPanel = true;
    }

    /// <summary>
    /// Example: after the 25-spin button, each OnSpinEvent with AutoMode on takes one from
    /// spinsLeft, and the step from 1 to 0 clears AutoMode. With a count of 0, the spinsLeft &gt; 0
    /// test skips the countdown, so it never goes negative.
    /// </summary>
    void OnSpinEvent()
    {
        canShowPanel = false;
        // The last counted spin turns auto-spin off, so it settles as a plain spin.
        if (UISpinButton.AutoMode && spinsLeft > 0 && --spinsLeft == 0)
            UISpinButton.AutoMode = false;
    }

    void OnStopEvent()
    {
        canShowPanel = true;
    }

    void OnAutoSpinModeEvent(bool autoSpin)
    {
        // However auto-spin ends, a count left over must not limit the next one.
        if (!autoSpin)
            spinsLeft = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
        // OnPanelShow and OnPanelHide use this collider, so they rely on Start having run first.
        boxCollider = GetComponent<BoxCollider>();
    }

    /// <summary>
    /// spinsLeft is set before Spin is called, so the count is in place for the first spin's
    /// OnSpinEvent.
    /// </summary>
    public void on_button_25_spins()
    {
        ClosePanel();
        UISpinButton.AutoMode = true;
        spinsLeft = 25;
        UISlotController.instance.Spin();
    }

    public void on_button_50_spins()
    {
        ClosePanel();
        UISpinButton.AutoMode = true;
        spinsLeft = 50;
        UISlotController.instance.Spin();
    }

    public void on_button_100_spins()
    {
        ClosePanel();
        UISpinButton.AutoMode = true;
        spinsLeft = 100;
        UISlotController.instance.Spin();
    }

    public void on_button_200_spins()
    {
        ClosePanel();
        UISpinButton.AutoMode = true;
        spinsLeft = 200;
        UISlotController.instance.Spin();
    }

    /// <summary>
    /// A count of 0 makes OnSpinEvent skip the countdown, so auto-spin goes on until AutoMode is
    /// turned off somewhere else.
    /// </summary>
    public void on_button_until_you_stop()
    {
        ClosePanel();
        UISpinButton.AutoMode = true;
        spinsLeft = 0;
        UISlotController.instance.Spin();
    }

    public void OpenPanel()
    {
        if (!canShowPanel)
            return;

        panel.gameObject.SetActive(true);
        // Moves the panel up 302 units from where it is now. ClosePanel moves it down by the same
        // amount, so the two offsets must stay equal or the panel drifts.
        TweenPosition tweenPos = TweenPosition.Begin(panel.gameObject, 0.2f, panel.localPosition + new Vector3(0, 302));
        tweenPos.eventReceiver = gameObject;
        // The tween calls this method by its string name, so renaming OnPanelShow would not be
        // caught by the compiler.
        tweenPos.callWhenFinished = "OnPanelShow";
    }

    void OnPanelShow()
    {
        panel.GetComponent<UIPanel>().depth = 5;
        boxCollider.enabled = true;
    }

    public void ClosePanel()
    {
        // Depth drops at once, before the slide starts, while OpenPanel raises it only after its
        // tween has finished.
        panel.GetComponent<UIPanel>().depth = 3;
        TweenPosition tweenPos = TweenPosition.Begin(panel.gameObject, 0.2f, panel.localPosition - new Vector3(0, 302));
        tweenPos.eventReceiver = gameObject;
        tweenPos.callWhenFinished = "OnPanelHide";
    }

    void OnPanelHide()
    {
        panel.gameObject.SetActive(false);
        boxCollider.enabled = false;
    }

    void OnDestroy()
    {
        UISlotController.OnSpinCancelEvent -= OnSpinCancelEvent;
        UISlotController.OnSpinEvent -= OnSpinEvent;
        UISlotController.OnStopEvent -= OnStopEvent;
        UISpinButton.OnAutoSpinModeEvent -= OnAutoSpinModeEvent;
    }
}
