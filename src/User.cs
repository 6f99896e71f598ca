using System;

/// <summary>
/// The record SetNewUser writes under users/&lt;id&gt;. The field names are the keys the login
/// reads back; next_bonus_time is in seconds since the Unix epoch (UTC).
/// </summary>
[Serializable]
public class User
{
    public float money;
    public float experience;
    public int level;
    public int next_bonus_time;
    public int bonus_counter;
    public float bet;

    public User(float money, float experience, int level, int next_bonus_time, int bonus_counter, float bet)
    {
        this.money = money;
        this.experience = experience;
        this.level = level;
        this.next_bonus_time = next_bonus_time;
        this.bonus_counter = bonus_counter;
        this.bet = bet;
    }
}
