using System;
using UnityEngine;

/// <summary>
/// The bonus countdown: while playing, labelTimer shows the time left to the next bonus as
/// hours:minutes:seconds.
/// </summary>
public class TimerView : MonoBehaviour
{
    public UILabel labelTimer;

    bool playing = false;

    public void Play()
    {
        playing = true;
        show_time_left();
    }

    public void Stop()
    {
        playing = false;
    }

    public bool isEnable()
    {
        return playing;
    }

    void Update()
    {
        if (playing)
        {
            show_time_left();
        }
    }

    void show_time_left()
    {
        TimeSpan left = World.player.get_next_bonus_time() - TimerManager.timeNow;
        if (left < TimeSpan.Zero)
        {
            left = TimeSpan.Zero;
        }
        labelTimer.text = string.Format("{0:00}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
    }
}
