/*
 * Turns presses on the spin button into single spins or auto-spin toggles, and keeps the button
 * labels in step. OnPress records when a press began, and Update checks each frame whether the
 * hold has passed pressedTime. Entering or leaving auto mode goes through
 * UISlotController.SetAutoSpinMode. The label layout changes when UISpinButton raises its
 * auto-spin event. The player's free-spin count replaces the spin label text.
 */
using UnityEngine;

public class SpinButtonManager : MonoBehaviour
{
    /// <summary>
    /// This flag is static, so every instance of this class shares it.
    /// </summary>
    public static bool isAuto = false;

    public UILabel labelAuto;
    public UILabel labelSpin;

    bool isPlaying = false;
    bool isPressed = false;
    /// <summary>
    /// This is the hold threshold in seconds; for example, with 0.5 a press held past half a second
    /// starts auto-spin.
    /// </summary>
    public float pressedTime;
    float pressBegin = 0;

    void Awake()
    {
        UISpinButton.OnAutoSpinModeEvent += OnAutoSpinModeChanged;

        UISlotController.OnSpinEvent += OnSpinEvent;
        UISlotController.OnStopEvent += OnStopEvent;

        Player.onFreeSpinCountChanged += OnFreeSpin;
    }

    private void OnAutoSpinModeChanged(bool _autoSpin)
    {
        if (_autoSpin)
        {
            SetAutoMode();
        }
        else
        {
            ResetAutoSpinMode();
        }
    }

    /// <summary>
    /// A short tap spins on release. Holding longer than pressedTime turns on auto-spin and spins
    /// from Update. A press while auto-spin is on turns it off. The release spins only after a short
    /// tap, since both of these clear isPressed.
    /// </summary>
    void OnPress(bool pressed)
    {
        if(pressed)
        {
            pressBegin = Time.time;

            // While auto-spin is on, a press only turns it off. Clearing isPressed before
            // returning stops the following release from also spinning.
            if(isAuto)
            {
                UISlotController.instance.SetAutoSpinMode(false);
                isPressed = false;
                return;
            }
        }
        else
        {
            // A pressBegin of 0 means no press is in progress, and Update checks for it.
            pressBegin = 0;

            if (isPressed)
                SendSpin();
        }
        isPressed = pressed;
    }

    void Update()
    {
        // The long-press spin fires once per hold, because clearing both isPressed and pressBegin
        // makes later frames and the release do nothing.
        if (pressBegin != 0 && isPressed)
        {
            if (Time.time - pressBegin > pressedTime)
            {
                if (isPressed)
                {
                    UISlotController.instance.SetAutoSpinMode(true);
                    SendSpin();
                    isPressed = false;
                    pressBegin = 0;
                    return;
                }
            }
        }
    }

    void SendSpin()
    {
        UISlotController.instance.Spin();
    }

    void ResetAutoSpinMode()
    {
        // This returns early when auto mode is already off, so a repeated event does not move the
        // label again.
        if(!isAuto)
        {
            return;
        }

        isAuto = false;

        labelAuto.alpha = 0;

        // In auto mode the spin label sits 14 units lower to make room for the visible auto label;
        // leaving auto mode puts it back at y 0.
        Vector3 pos = labelSpin.transform.localPosition;
        pos.y = 0;
        labelSpin.transform.localPosition = pos;

        isPressed = false;
    }

    void SetAutoMode()
    {
        if (isAuto)
        {
            return;
        }

        isAuto = true;

        Vector3 pos = labelSpin.transform.localPosition;
        pos.y = -14;
        labelSpin.transform.localPosition = pos;

        labelAuto.alpha = 1;
    }

    void OnSpinEvent() { isPlaying = true; }
    void OnStopEvent() { isPlaying = false; }

    private void OnFreeSpin(int free_count, bool start)
    {
        // A positive count shows as "free:" plus the count, for example "free:3", and 0 or less
        // shows "SPIN".
        labelSpin.text = free_count > 0 ? "free:" + free_count.ToString() : "SPIN";
    }

    void OnDestroy()
    {
        UISpinButton.OnAutoSpinModeEvent -= OnAutoSpinModeChanged;
        UISlotController.OnSpinEvent -= OnSpinEvent;
        UISlotController.OnStopEvent -= OnStopEvent;

        Player.onFreeSpinCountChanged -= OnFreeSpin;
    }
}
