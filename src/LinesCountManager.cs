/*
 * Shows the payline count as "current/max" for the player's level and lets buttons change it
 * within the range 1 to max. Start subscribes OnStart to slot-config changes and runs it once.
 * OnStart redraws the label and attaches the level-up handler again. Each button handler stores
 * its value on World.player and then redraws.
 */
using UnityEngine;

public class LinesCountManager : MonoBehaviour
{
    public UILabel labelLinesCount = default;

    private int player_level = 1;

    void Start()
    {
        SlotConfig.OnSlotConfig += OnStart;
        OnStart();
    }

    void OnStart()
    {
        SetLinesCountContent();

        // Called again on every slot config, so the handler is taken off before it is added.
        Player.onLevelUpdated -= OnLevelUp;
        Player.onLevelUpdated += OnLevelUp;
    }

    #region Events

    private void OnLevelUp(int level)
    {
        SetLinesCountContent();
    }


    #endregion

    private void SetLinesCountContent()
    {
        int max_lines = GameData.max_lines(World.player.get_level());
        int lines = World.player.get_last_bet_lines();
        if (labelLinesCount != null)
        {
            // For example, 5 lines out of a level maximum of 20 shows "5/20".
            labelLinesCount.text = lines.ToString() + "/" + max_lines.ToString();
        }

        player_level = World.player.get_level();
    }


    public void on_button_lines()
    {
        int lines = World.player.get_last_bet_lines();
        lines++;
        // Going past the level's maximum wraps round to 1; with a maximum of 20, pressing at 20
        // gives 1.
        if (lines > GameData.max_lines(World.player.get_level())) lines = 1;
        World.player.set_last_bet_lines(lines);
        SetLinesCountContent();
    }
    public void on_button_lines_minus()
    {
        int lines = World.player.get_last_bet_lines();
        lines--;
        // Going below 1 wraps round to the level's maximum, so pressing at 1 with a maximum of 20
        // gives 20.
        if (lines < 1) lines = GameData.max_lines(World.player.get_level());
        World.player.set_last_bet_lines(lines);
        SetLinesCountContent();
    }

    public void on_button_lines_max()
    {
        int lines = GameData.max_lines(World.player.get_level());
        World.player.set_last_bet_lines(lines);
        SetLinesCountContent();
    }
    public void on_button_lines_min()
    {
        // The minimum is fixed at one line, whatever the level.
        int lines = 1;
        World.player.set_last_bet_lines(lines);
        SetLinesCountContent();
    }


    void OnDestroy()
    {
        SlotConfig.OnSlotConfig -= OnStart;
        Player.onLevelUpdated -= OnLevelUp;
    }
}
