/// <summary>
/// Timers that TimerManager.OnTimerExpire reports; bonus fires when the next bonus time arrives.
/// </summary>
public enum ETimer
{
    bonus
}
