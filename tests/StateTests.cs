using System;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's state through the first commit's callers: bet and line buttons, level-up and the
/// spin's uploads.
/// </summary>
public class StateTests
{
    public StateTests()
    {
        Fresh.Start("state-tests");
        new GameObject("windows").AddComponent<WindowManager>();
        GameData.max_lines_value = 9;
    }

    static object Stored(string key)
    {
        return FirebaseDatabase.DefaultInstance.RootReference.Child("users/guest/" + key).GetValueAsync().Result.Value;
    }

    static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    [Fact]
    public void Bet_buttons_step_and_hold_at_the_level_limits()
    {
        BetCountManager bets = Add<BetCountManager>("bet");
        bets.labelBetTotal = Add<UILabel>("total");
        World.player.set_last_bet_lines(5);
        EngineLoop.Tick(0.05f);
        Player p = World.player;

        bets.on_button_bet_minus();
        Assert.Equal(0.1f, p.get_last_bet());
        bets.on_button_bet();
        bets.on_button_bet();
        Assert.Equal(0.5f, p.get_last_bet());
        bets.on_button_bet_max();
        bets.on_button_bet();
        Assert.Equal(1f, p.get_last_bet());
        Assert.Equal("5", bets.labelBetTotal.text);
        bets.on_button_bet_minus();
        Assert.Equal(0.5f, p.get_last_bet());

        // Level 6 closes the lowest step and opens up to 50.
        p.set_level(6);
        bets.on_button_bet_min();
        Assert.Equal(0.2f, p.get_last_bet());
        bets.on_button_bet_max();
        Assert.Equal(50f, p.get_last_bet());
    }

    [Fact]
    public void Lines_wrap_at_one_and_at_the_level_maximum_capped_by_the_slot()
    {
        LinesCountManager lines = Add<LinesCountManager>("lines");
        lines.labelLinesCount = Add<UILabel>("lines_label");
        EngineLoop.Tick(0.05f);
        Player p = World.player;

        lines.on_button_lines_minus();
        Assert.Equal(5, p.get_last_bet_lines());
        Assert.Equal("5/5", lines.labelLinesCount.text);
        lines.on_button_lines();
        Assert.Equal(1, p.get_last_bet_lines());

        // Level 4 would give 11 lines, but the slot has 9.
        p.set_level(4);
        lines.on_button_lines_max();
        Assert.Equal(9, p.get_last_bet_lines());
        lines.on_button_lines();
        Assert.Equal(1, p.get_last_bet_lines());
    }

    [Fact]
    public void Experience_at_the_threshold_levels_up_pays_and_queues_the_windows()
    {
        GameObject go = new GameObject("reels");
        go.AddComponent<UIPanel>();
        UISlotController slot = go.AddComponent<UISlotController>();
        Player p = World.player;
        int raised = 0;
        Action<int> on_level = level => raised = level;
        Player.onLevelUpdated += on_level;
        try
        {
            p.update_experience(GameData.experience_for_levelup(1) - 1);
            slot.CheckExperience();
            Assert.Equal(1, p.get_level());
            Assert.Equal(0, WindowManager.WindowsCountInList);

            // Level-up window each time; new game at 3 and 6, rate us at 5.
            int[] queued = new int[7];
            for (int level = 2; level <= 6; level++)
            {
                int before = WindowManager.WindowsCountInList;
                p.update_experience(GameData.experience_for_levelup(level - 1) - p.get_experience());
                slot.CheckExperience();
                Assert.Equal(level, raised);
                queued[level] = WindowManager.WindowsCountInList - before;
            }
            Assert.Equal(new[] { 0, 0, 1, 2, 1, 2, 2 }, queued);
            Assert.Equal(0f, p.get_experience());
            Assert.Equal(GameData.min_bet(6), p.get_last_bet());
            // A level pays a tenth of the experience it took: 5, 10, ... 25 coins.
            Assert.Equal(1000f + 5f * (1 + 2 + 3 + 4 + 5), p.get_monets());
            Assert.Equal(6L, Stored("level"));

            // The QA boosters: the triple level bonus triples the level-up coins.
            Add<QAPanel>("qa").all_boosters();
            p.update_experience(GameData.experience_for_levelup(6));
            slot.CheckExperience();
            Assert.Equal(1075f + 3 * 30f, p.get_monets());
        }
        finally
        {
            Player.onLevelUpdated -= on_level;
        }
    }

    /// <summary>
    /// Clicks spin and returns the uploads it started; the continuations run in the next frame.
    /// </summary>
    static int Spin(UISlotController slot)
    {
        Commands.Run("click spin");
        Assert.False(slot.isUploadSucceed);
        Assert.False(UIBaraban.countTime);
        return World.player.currentTasks.Count(t => t != null);
    }

    [Fact]
    public void A_paid_spin_uploads_three_writes_a_free_spin_two_then_the_stop_is_allowed()
    {
        UISlotController slot = Fresh.Slots();
        Fresh.Rig("plum", "lemon");
        Player p = World.player;
        float coins = p.get_monets();

        Assert.Equal(3, Spin(slot));
        EngineLoop.Tick(0.05f);
        Assert.True(slot.isUploadSucceed);
        Assert.True(UIBaraban.countTime);
        // A new player bets on one line.
        Assert.Equal((double)(coins - p.get_last_bet()), Convert.ToDouble(Stored("money")), 3);
        EngineLoop.Run(5f);

        p.set_free_spins_count(2, true);
        Assert.Equal(2, Spin(slot));
        EngineLoop.Tick(0.05f);
        Assert.True(slot.isUploadSucceed);
        EngineLoop.Run(5f);

        // Offline the writes wait, and the stop stays locked until they are done.
        p.set_free_spins_count(0, true);
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.Equal(3, Spin(slot));
        EngineLoop.Tick(0.05f);
        Assert.False(slot.isUploadSucceed);
        // Sent to the background and back meanwhile: the reels stay frozen and the countdown off.
        foreach (bool pause in new[] { true, false })
        {
            Array.ForEach(slot.barabans, b => b.gameObject.SendMessage("OnApplicationPause", pause));
        }
        Assert.False(UIBaraban.countTime);
        Assert.False(slot.barabans[0].GetComponent<TweenValue>().enabled);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineLoop.Tick(0.05f);
        Assert.True(slot.isUploadSucceed);
    }
}
