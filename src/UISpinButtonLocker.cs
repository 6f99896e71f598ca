/*
 * Disables and darkens the spin button during a spin and re-enables it when the spin stops or is
 * cancelled, with optional extra holds for free spins and auto-spin. Every state change goes
 * through LockWidgets. It refuses to unlock while a hold is active and ignores a request that
 * matches the current state. A change in the free-spin count locks or unlocks at once, while the
 * auto-spin event only records its hold, which counts from the next unlock request.
 */
using TMPro;
using UnityEngine;

// Заблокировать кнопку свича через метод автоспина 
// и не снимать блокировку если включен фриспин

public class UISpinButtonLocker : MonoBehaviour
{
    public bool lock_on_free_spins = default;
    public bool lock_on_auto_spins = default;
    public UISprite buttonSprite = default;
    private bool is_locked = false;
    private bool is_locked_free_spins = false;
    private bool is_locked_auto_spins = false;
    /// <summary>
    /// The sprite's colour is captured in Awake, so unlocking returns it to the colour it started
    /// with.
    /// </summary>
    private Color normalColor;

    private void Awake()
    {
        normalColor = buttonSprite.color;
        Player.onFreeSpinCountChanged += OnFreeSpin;
        UISlotController.OnSpinEvent += Lock;
        UISlotController.OnStopEvent += Unlock;
        UISlotController.OnSpinCancelEvent += Unlock;
        UISpinButton.OnAutoSpinModeEvent += OnAutoSpin;
    }

    private void OnFreeSpin(int count, bool start)
    {
        bool is_lock = count > 0;
        // Free-spin events do nothing unless lock_on_free_spins is set. A count that falls to 0
        // clears the hold and unlocks, unless the auto-spin hold still applies.
        if (!lock_on_free_spins)
            return;
        is_locked_free_spins = is_lock;
        LockWidgets(is_lock);
    }

    private void OnAutoSpin(bool autoSpin)
    {
        if (lock_on_auto_spins)
        {
            // This only records the state and does not unlock. After auto-spin ends, the button
            // stays locked until the next stop or cancel event.
            is_locked_auto_spins = autoSpin;
        }
    }
    

    void Lock() { LockWidgets(true); }
    void Unlock() { LockWidgets(false); }

    void LockWidgets(bool _lock)
    {
        // Unlock requests are refused while an enabled hold is active, but lock requests always
        // pass.
        if (lock_on_auto_spins && is_locked_auto_spins && !_lock)
        {
            return;
        }

        if (lock_on_free_spins && !_lock && is_locked_free_spins)
        {
            return;
        }

        if ((_lock && is_locked) || (!_lock && !is_locked))
        {
            return;
        }

        is_locked = _lock;

        UILabel widget = null;
        TextMeshPro tmp = null;

        if (is_locked)
        {
            // Any colour tween on the sprite is removed first, so it cannot overwrite the disabled
            // colour.
            Destroy(buttonSprite.GetComponent<TweenColor>());
            GetComponent<Collider>().enabled = false;
            // buttonSprite's object must carry a UIButton to supply the disabled colour.
            buttonSprite.color = buttonSprite.GetComponent<UIButton>().disabledColor;
            // Only direct children are changed, and UILabel is checked before TextMeshPro on each
            // child.
            foreach (Transform col in transform)
            {
                if (widget = col.GetComponent<UILabel>())
                {
                    widget.applyGradient = false;
                    widget.color = new Color32(35, 35, 35, 255);
                }
                else if (tmp = col.GetComponent<TextMeshPro>())
                {
                    tmp.enableVertexGradient = false;
                }
            }
        }
        else
        {
            GetComponent<Collider>().enabled = true;
            buttonSprite.color = normalColor;
            foreach (Transform col in transform)
            {
                if (widget = col.GetComponent<UILabel>())
                {
                    widget.applyGradient = true;
                    widget.color = Color.white;
                }
                else if (tmp = col.GetComponent<TextMeshPro>())
                {
                    tmp.enableVertexGradient = true;
                }
            }
        }
    }

    private void OnDestroy()
    {
        Player.onFreeSpinCountChanged -= OnFreeSpin;
        UISlotController.OnSpinEvent -= Lock;
        UISlotController.OnStopEvent -= Unlock;
        UISlotController.OnSpinCancelEvent -= Unlock;
        UISpinButton.OnAutoSpinModeEvent -= OnAutoSpin;
    }
}
