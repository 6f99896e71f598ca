using System.Collections;
using UnityEngine;

/// <summary>
/// wnd_wheel_fortune: a spin turns the wheel for spin_time and stops on a random sector, whose prize
/// is paid. Opened by the ready bonus (no parameters while "WHEEL" is set) it pays through
/// BonusByTimerButton.showBonus, which also ends the bonus cycle; otherwise straight to the player.
/// The lamps (LightsOnWheel) chase round while the wheel turns and all light when it stops.
/// </summary>
public class Window_Wheel_Fortune : WindowBase
{
    public Transform wheel;
    public UILabel labelPrize;
    public UIButton buttonSpin;
    public LightsOnWheel[] lamps;
    public float[] prizes = { 500, 1000, 1500, 2000, 2500, 5000, 7500, 10000 };
    public float spin_time = 4f;

    bool from_bonus = false;
    bool spun = false;

    public override void Init(object init_params)
    {
        from_bonus = init_params == null && World.GetBool("WHEEL");
    }

    public void on_button_spin()
    {
        if (spun)
        {
            return;
        }
        spun = true;
        buttonSpin.isEnabled = false;
        StartCoroutine(spin(Random.Range(0, prizes.Length)));
    }

    IEnumerator spin(int sector)
    {
        float sector_angle = 360f / prizes.Length;
        float angle = 360f * 5 + sector * sector_angle;
        for (float t = 0; t < spin_time; t += Time.deltaTime)
        {
            // Slows down evenly to a stop.
            float k = 1f - t / spin_time;
            set_angle(angle * (1f - k * k), sector_angle);
            yield return null;
        }
        set_angle(angle, sector_angle);
        foreach (LightsOnWheel lamp in lamps)
        {
            lamp.SetLightAmount(1f);
        }

        float prize = prizes[sector];
        labelPrize.text = string.Format("{0:0.##}", prize);
        yield return new WaitForSeconds(1f);
        if (from_bonus)
        {
            BonusByTimerButton.instance.showBonus(true, prize);
        }
        else
        {
            World.player.update_monets(prize);
        }
        hide();
    }

    void set_angle(float angle, float sector_angle)
    {
        wheel.localRotation = Quaternion.Euler(0, 0, -angle);
        int step = (int)(angle / sector_angle);
        for (int i = 0; i < lamps.Length; i++)
        {
            lamps[i].SetLightAmount((step + i) % 2 == 0 ? 1f : 0f);
        }
    }
}
