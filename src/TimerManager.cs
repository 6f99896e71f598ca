using System;
using Firebase.Database;
using UnityEngine;

/// <summary>
/// The game's clock. StartTime writes the server timestamp to "time/dateNow" and listens to that
/// path; each value that arrives (milliseconds since the epoch) sets timeNow, which then runs on
/// with the frames. The first value after each StartTime goes on with the login, or in the lobby
/// gives a ready bonus. OnTimerExpire(ETimer.bonus) fires when timeNow reaches the next bonus time.
/// </summary>
public class TimerManager : MonoBehaviour
{
    public static TimerManager instance;

    /// <summary>
    /// Server time, UTC.
    /// </summary>
    public static DateTime timeNow;

    public delegate void TimerEvent(ETimer timer);
    public static event TimerEvent OnTimerExpire;

    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    bool waiting_time = false;
    bool bonus_expired = false;

    void Awake()
    {
        instance = this;
    }

    public static void StartTime()
    {
        instance.waiting_time = true;
        DatabaseReference reference = FirebaseDatabase.DefaultInstance.GetReference("time").Child("dateNow");
        reference.SetValueAsync(ServerValue.Timestamp);
        reference.ValueChanged -= instance.GetInternetTime;
        reference.ValueChanged += instance.GetInternetTime;
    }

    public void GetInternetTime(object sender, ValueChangedEventArgs args)
    {
        if (args.Snapshot == null || args.Snapshot.Value == null)
        {
            return;
        }
        timeNow = epoch.AddMilliseconds(Convert.ToDouble(args.Snapshot.Value));
        if (!waiting_time)
        {
            return;
        }
        waiting_time = false;

        ScreenBase screen = ScreenManager.current_screen;
        if (screen is ScreenLogin)
        {
            ((ScreenLogin)screen).ReloadUser();
        }
        else if (screen is ScreenLobby && BonusByTimerButton.instance != null)
        {
            BonusByTimerButton.instance.GiveBonus();
        }
    }

    void Update()
    {
        timeNow = timeNow.AddSeconds(Time.deltaTime);
        if (OnTimerExpire != null)
        {
            bool expired = World.player.get_next_bonus_time() <= timeNow;
            if (expired && !bonus_expired)
            {
                OnTimerExpire(ETimer.bonus);
            }
            bonus_expired = expired;
        }
    }
}
