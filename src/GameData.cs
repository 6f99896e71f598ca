using System;

/// <summary>
/// The game's numbers in one place: bets, lines and experience per level, and the coins given.
/// </summary>
public static class GameData
{
    /// <summary>
    /// The bets per line a player can pick. A level opens them from min_bet to max_bet: level 1
    /// plays 0.1 to 1, each level opens one step more at the top, and every five levels the
    /// lowest step closes.
    /// </summary>
    static readonly float[] bet_steps = { 0.1f, 0.2f, 0.5f, 1f, 2f, 5f, 10f, 20f, 50f, 100f };

    /// <summary>
    /// The number of lines in the loaded slot config; written by SlotConfig.
    /// </summary>
    public static int max_lines_value = 0;

    public const float start_coins = 1000f;
    public const float bonus_coins = 200f;
    public const int bonus_hours = 3;
    public const int booster_hours = 1;
    /// <summary>
    /// The free spins that three scatters give.
    /// </summary>
    public const int free_spins_count = 10;

    static int max_bet_index(int level)
    {
        return Math.Min(level + 2, bet_steps.Length - 1);
    }

    static int min_bet_index(int level)
    {
        return Math.Min((level - 1) / 5, max_bet_index(level));
    }

    public static float max_bet(int level)
    {
        return bet_steps[max_bet_index(level)];
    }

    public static float min_bet(int level)
    {
        return bet_steps[min_bet_index(level)];
    }

    /// <summary>
    /// The next step up, held at the level's maximum, e.g. 0.5 goes to 1 and at level 1 stays 1.
    /// </summary>
    public static float next_bet(float bet, int level)
    {
        for (int i = min_bet_index(level); i <= max_bet_index(level); i++)
        {
            if (bet_steps[i] > bet)
            {
                return bet_steps[i];
            }
        }
        return max_bet(level);
    }

    /// <summary>
    /// The next step down, held at the level's minimum.
    /// </summary>
    public static float previous_bet(float bet, int level)
    {
        for (int i = max_bet_index(level); i >= min_bet_index(level); i--)
        {
            if (bet_steps[i] < bet)
            {
                return bet_steps[i];
            }
        }
        return min_bet(level);
    }

    /// <summary>
    /// Five lines at level 1 and two more each level, never more than the slot has.
    /// </summary>
    public static int max_lines(int level)
    {
        return Math.Min(5 + (level - 1) * 2, max_lines_value);
    }

    /// <summary>
    /// Experience is the coins staked; level n needs 50 × n of it.
    /// </summary>
    public static float experience_for_levelup(int level)
    {
        return 50f * level;
    }

    /// <summary>
    /// The coins given on reaching a level: a tenth of the experience that the level took.
    /// </summary>
    public static float levelup_coins(int level)
    {
        return experience_for_levelup(level - 1) / 10f;
    }
}
