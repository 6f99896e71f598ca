/*
 * Drives a timed bonus button: a countdown runs until the bonus is ready, and then the bonus
 * either pays coins or opens a wheel window, after which the timer restarts. A bonus counter on
 * the player, from 0 to 3, lights up to three lamps. When the counter is 3 and the bonus becomes
 * ready, the "WHEEL" flag is set, and GiveBonus then opens the wheel window instead of paying.
 * showBonus starts a coroutine that credits the coins, fades the timer and calls update_bonus.
 * update_bonus restarts the timer and advances the counter, and a tween callback gives input back
 * afterwards.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class BonusByTimerButton : MonoBehaviour
{
    public UIButton bonusButton;
    public TimerView timerView;

    Color bonusLabelOffColor = new Color32(7, 26, 36, 255);
    Color bonusEffectOffColor = new Color32(138, 151, 132, 255);
    Color bonusLabelOnColor = Color.white;
    Color bonusEffectOnColor = new Color32(119, 224, 255, 30);

    public UILabel bonusLabel;

    public GameObject coinsParticles;
    public UIPanel BonusPanel;
    public UISprite[] lights;
    public UISprite lightWheelReady;

    float winAmount;


    #region Events

    public static BonusByTimerButton instance;
    /// <summary>
    /// When this is set before the object starts, Start shows a payout at once and clears the flag,
    /// so it fires only once.
    /// </summary>
    public static bool qa = false;
    void Awake()
    {
        instance = this;

        TimerManager.OnTimerExpire += OnTimerExpire;

        // Passing start as true marks the first draw, which changes the label text chosen for
        // counters 2 and 3 in SetBtnEnable.
        SetBtnEnable(World.player.get_next_bonus_time() <= TimerManager.timeNow, true);
    }
    private void Start()
    {
        // A counter of n lights the first n lamps, and any other value, including 0, turns all
        // three off. The lights array needs at least three entries.
        switch (World.player.get_bonus_counter())
        {
            case 1:
                lights[0].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                break;
            case 2:
                lights[0].spriteName = "Ellipse light on";
                lights[1].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                break;
            case 3:
                lights[0].spriteName = "Ellipse light on";
                lights[1].spriteName = "Ellipse light on";
                lights[2].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                lights[2].MakePixelPerfect();
                break;
            default:
                lights[0].spriteName = "Ellipse light off";
                lights[1].spriteName = "Ellipse light off";
                lights[2].spriteName = "Ellipse light off";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                lights[2].MakePixelPerfect();
                break;
        }

        if (qa)
        {
            qa = false;
            showBonus(false, World.player.get_bonus_coins());

        }
    }

    private void OnTimerExpire(ETimer timer)
    {
        // Only the bonus timer is handled here, and other timers raised by TimerManager are
        // ignored.
        if (timer == ETimer.bonus)
        {
            timerView.Stop();
            SetBtnEnable(true, false);
        }
    }

    private void OnClick()
    {
        // While the countdown is running, a click does nothing. Once it is ready, the click only
        // calls TimerManager.StartTime and does not start a payout itself.
        if (timerView.isEnable())
        {
            return;
        }
        TimerManager.StartTime();
    }

    public void GiveBonus()
    {
        if (World.GetBool("WHEEL"))
        {
            WindowManager.show_window(EGameWindow.wnd_wheel_fortune);
        }
        else
        {
            showBonus(false, World.player.get_bonus_coins());
        }
    }

    public void showBonus(bool wheel, float amount)
    {
        // Enabling the panel collider and turning off card-deck input blocks other touches during
        // the payout. disableParcticales undoes both at the end.
        BonusPanel.GetComponent<BoxCollider>().enabled = true;
        CardDeckInterface.isListenInput = false;

        winAmount = amount;
        // The timer label is reused to show the won amount while the payout animates.
        timerView.labelTimer.text = amount.ToString();

        // A TweenColor left over from an earlier payout is switched back on. Otherwise a new one
        // is created that ping-pongs the label toward black over 0.25 s.
        if (timerView.GetComponent<TweenColor>())
        {
            timerView.GetComponent<TweenColor>().enabled = true;
        }
        else
        {
            var colorTween = TweenColor.Begin(timerView.gameObject, 0.25f, Color.black);
            colorTween.method = UITweener.Method.EaseInOut;
            colorTween.style = UITweener.Style.PingPong;
        }

        coinsParticles.SetActive(true);

        StartCoroutine(showPanel());
    }

    IEnumerator showPanel()
    {
        // Timing from the showBonus call: coins are credited at 1.7 s, the label starts fading 3 s
        // later for 0.5 s, and update_bonus runs at about 5.2 s.
        yield return new WaitForSeconds(1.7f);
        World.player.update_monets(winAmount);
        SoundManager.PlayFX("sfx_alchemy_game_over");
        yield return new WaitForSeconds(3.0f);

        // This relies on the TweenColor that showBonus always leaves on the timer view.
        timerView.GetComponent<TweenColor>().enabled = false;
        timerView.labelTimer.color = Color.white;
        TweenAlpha.Begin(timerView.gameObject, 0.5f, 0.0f);
        yield return new WaitForSeconds(0.5f);
        update_bonus();
    }

    #endregion


    public void SetBtnEnable(bool _enable, bool start)
    {
        // The counter is read before anything changes it, because the label text depends on its
        // current value.
        int jackpot_counter = World.player.get_bonus_counter();

        if (timerView != null && timerView.labelTimer != null)
        {
            if (_enable)
            {
                timerView.Stop();
                // In the ready state the countdown stops and the label turns bright with an
                // outline. At counter 3 the text and glow switch to the wheel.
                timerView.labelTimer.text = "READY";

                bonusLabel.color = bonusLabelOnColor;
                bonusLabel.effectColor = bonusEffectOnColor;
                bonusLabel.effectStyle = UILabel.Effect.Outline8;
                if (jackpot_counter == 3)
                {
                    bonusLabel.text = "WHEEL";
                    lightWheelReady.spriteName = "wheel panel glow";
                }
            }
            else
            {
                timerView.Play();

                bonusLabel.color = bonusLabelOffColor;
                bonusLabel.effectColor = bonusEffectOffColor;
                bonusLabel.effectStyle = UILabel.Effect.Shadow;
                // update_bonus calls this before advancing the counter. A counter of 2 here
                // therefore announces that the next bonus is the wheel, and a counter of 3 with
                // start false means the wheel has just been used, so its glow goes off.
                if (jackpot_counter == 2 && !start)
                {
                    bonusLabel.text = "WHEEL";
                }
                else
                if (jackpot_counter == 3)
                {
                    if (start)
                    {
                        bonusLabel.text = "WHEEL";
                    }
                    else
                    {
                        lightWheelReady.spriteName = "wheel panel off";
                        bonusLabel.text = "SPECIAL BONUS";
                    }
                }
            }
        }

        // This sets the stored WHEEL flag that GiveBonus checks. update_bonus clears it when it
        // handles counter 3.
        if (_enable && World.player.get_bonus_counter() == 3)
        {
            World.SetBool("WHEEL", true);
        }

        if (bonusButton != null)
        {
            bonusButton.isEnabled = _enable;
        }
    }


    public void update_bonus()
    {
        World.player.reset_next_bonus_time(true);

        // The timer view fades back in after a 0.5 s delay. When the fade finishes, NGUI calls
        // disableParcticales on this object by its string name, so renaming that method would
        // leave input blocked.
        TweenAlpha tween = TweenAlpha.Begin(timerView.gameObject, 0.5f, 1.0f);
        tween.delay = 0.5f;
        tween.eventReceiver = gameObject;
        tween.callWhenFinished = "disableParcticales";

        // The button is redrawn before the counter is advanced at the end of this method, so it
        // sees the old counter value.
        SetBtnEnable(false, false);
        SoundManager.PlayFX("Bonus Light");

        // This switch also reads the old counter, and a value of n lights n+1 lamps. For example,
        // 2 lights all three, while 3 turns all off and clears the WHEEL flag;
        // update_bonus_counter then moves the counter on.
        switch (World.player.get_bonus_counter())
        {
            case 0:
                lights[0].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                break;
            case 1:
                lights[0].spriteName = "Ellipse light on";
                lights[1].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                break;
            case 2:
                lights[0].spriteName = "Ellipse light on";
                lights[1].spriteName = "Ellipse light on";
                lights[2].spriteName = "Ellipse light on";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                lights[2].MakePixelPerfect();
                break;
            case 3:
                lights[0].spriteName = "Ellipse light off";
                lights[1].spriteName = "Ellipse light off";
                lights[2].spriteName = "Ellipse light off";
                lights[0].MakePixelPerfect();
                lights[1].MakePixelPerfect();
                lights[2].MakePixelPerfect();
                World.player.reset_next_bonus_time(true);
                World.SetBool("WHEEL", false);
                break;
        }
        World.player.update_bonus_counter(true);
    }

    private void disableParcticales()
    {
        coinsParticles.SetActive(false);
        // Removes the fade tween from the timer view, then gives input back to the card deck and
        // stops the panel from catching touches.
        Destroy(timerView.GetComponent<TweenAlpha>());
        CardDeckInterface.isListenInput = true;
        BonusPanel.GetComponent<BoxCollider>().enabled = false;
    }

    private void OnDestroy()
    {
        TimerManager.OnTimerExpire -= OnTimerExpire;
    }
}
