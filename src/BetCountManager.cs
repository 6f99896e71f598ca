/*
 * Keeps the per-line bet and total-bet labels in step with the bet and line count stored on
 * World.player, and changes the stored bet from button handlers. Start draws the labels once and
 * subscribes to level and line-count events. Each handler writes the new value to the player first
 * and then redraws, so the labels always show what was stored. OnDestroy removes both
 * subscriptions.
 */
using UnityEngine;

public class BetCountManager : MonoBehaviour
{
    public UILabel labelBet = default;
    public UILabel labelBetTotal = default;

    void Start()
    {
        SetBetContent();

        Player.onLevelUpdated += OnLevelUp;
        Player.onLinesCountUpdated += OnLinesCountChanged;
    }

    #region Events

    private void OnLevelUp(int level)
    {
        // A level-up resets both the bet and the line count to the new level's maximum, replacing
        // whatever the player had chosen.
        World.player.set_last_bet(GameData.max_bet(level));
        World.player.set_last_bet_lines(GameData.max_lines(level));
        SetBetContent();
    }

    private void OnLinesCountChanged(int count)
    {
        SetBetContent();
    }

#endregion

#region Logic

    private void SetBetContent()
    {
        float bet = World.player.get_last_bet();
        float count_lines = World.player.get_last_bet_lines();
        // The total is the per-line bet times the line count; for example, 0.5 on 20 lines gives
        // 10.
        float bet_m = bet * count_lines;
        if (labelBet != null)
        {
            // The "0.##" format drops trailing zeros and keeps at most two decimals: 2.5 shows as
            // "2.5", 3 as "3" and 1.234 as "1.23".
            labelBet.text = string.Format("{0:0.##}", bet);
        }
        if (labelBetTotal != null)
        {
            labelBetTotal.text = string.Format("{0:0.##}", bet_m);
        }
    }


    public void on_button_bet()
    {
        // GameData works out the step from the current bet and level, so what happens at the top
        // or bottom of the range is decided there.
        float bet = GameData.next_bet(World.player.get_last_bet(), World.player.get_level());
        World.player.set_last_bet(bet);
        SetBetContent();
    }
    public void on_button_bet_minus()
    {
        float bet = GameData.previous_bet(World.player.get_last_bet(), World.player.get_level());
        World.player.set_last_bet(bet);
        SetBetContent();
    }
    public void on_button_bet_max()
    {
        float bet = GameData.max_bet(World.player.get_level());
        World.player.set_last_bet(bet);
        SetBetContent();
    }
    public void on_button_bet_min()
    {
        float bet = GameData.min_bet(World.player.get_level());
        World.player.set_last_bet(bet);
        SetBetContent();
    }

#endregion


    void OnDestroy()
    {
        Player.onLevelUpdated -= OnLevelUp;
        Player.onLinesCountUpdated -= OnLinesCountChanged;
    }
}
