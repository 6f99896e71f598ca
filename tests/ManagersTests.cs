using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Firebase.Auth;
using UnityEngine;
using Xunit;

/// <summary>
/// Screens, windows and the bonus clock through the first commit's callers, in the example's scene:
/// the window queue behind auto-spin, the error and connection windows, free spins, the card game,
/// the wheel and the timed bonus.
/// </summary>
public class ManagersTests
{
    public ManagersTests()
    {
        Fresh.Start("managers-tests");
        FirebaseAuth.DefaultInstance.SignOut();
        TimerManager.timeNow = DateTime.UtcNow;
        Scene.Boot(Application.persistentDataPath);
    }

    static UISlotController Slots()
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "game1"));
        ScreenManager.load_screen(EScreen.slots, 1);
        EngineLoop.Run(1f);
        return UISlotController.instance;
    }

    static void Lobby()
    {
        ScreenManager.load_screen(EScreen.lobby);
        EngineLoop.Run(1f);
    }

    static T Find<T>(string name) where T : Component
    {
        return Commands.Find(name).GetComponent<T>();
    }

    [Fact]
    public void Queued_windows_show_one_at_a_time_and_auto_spin_goes_on_after_the_last()
    {
        Slots();
        WindowManager.add_window_to_show_list(EGameWindow.wnd_level_up);
        WindowManager.add_window_to_show_list(EGameWindow.wnd_rate_us);
        UnityEngine.Random.InitState(1);
        // Inside a frame, as a hold would: the spin's upload continuations then run on the frame loop.
        Pointer.pending = UISpinButton.instance.AutoSpinMode;
        EngineLoop.Run(6f);

        foreach (EGameWindow type in new[] { EGameWindow.wnd_level_up, EGameWindow.wnd_rate_us })
        {
            Assert.False(UISlotController.isPlaying);
            Assert.Equal(type, WindowManager.current_window.type);
            Commands.Run("click ok");
            EngineLoop.Run(1f);
        }
        Assert.Null(WindowManager.current_window);
        Assert.True(UISlotController.isPlaying);
    }

    [Fact]
    public void The_error_window_runs_its_action_and_is_never_opened_twice()
    {
        UISlotController slot = Slots();
        slot.configTokenSource = new CancellationTokenSource();
        slot.configTask = Task.FromException(new Exception("config"));
        EngineLoop.Tick(0.05f);
        Assert.Equal(EGameWindow.wnd_error, WindowManager.current_window.type);
        WindowManager.show_window(EGameWindow.wnd_error, (UnityEngine.Events.UnityAction)UIBaraban.OnCancel);
        Assert.Single(EngineLoop.SceneObjects, go => go.GetComponent<Window_Error>() != null);

        // UISlotController's action: back to the lobby.
        Commands.Run("click ok");
        EngineLoop.Run(1f);
        Assert.Equal(EScreen.lobby, ScreenManager.current_screen.GetScreenType());
        Assert.True(ScreenManager.IsLoaded);
        Assert.Null(WindowManager.current_window);
    }

    [Fact]
    public void The_connection_window_retries_closes_and_leaves()
    {
        UISlotController slot = Slots();
        Application.internetReachability = NetworkReachability.NotReachable;
        Commands.Run("click spin");
        EngineLoop.Run(0.5f);
        Window_Connection_Lost lost = (Window_Connection_Lost)WindowManager.current_window.windowBase;
        Assert.Equal(EGameWindow.wnd_connection_lost, WindowManager.current_window.type);
        TweenValue[] reels = slot.barabans.Select(b => b.GetComponent<TweenValue>()).ToArray();
        Assert.All(reels, t => Assert.False(t.enabled));

        // Retry unfreezes the reels; the close that follows re-arms the check, so while still
        // offline the window comes back.
        lost.on_button_retry();
        Assert.All(reels, t => Assert.True(t.enabled));
        EngineLoop.Run(1f);
        Assert.True(lost == null);
        lost = (Window_Connection_Lost)WindowManager.current_window.windowBase;

        // Leave cancels the uploads and goes back to login.
        lost.on_button_leave();
        Assert.All(World.player.currentTokenSources.Where(s => s != null), s => Assert.True(s.IsCancellationRequested));
        EngineLoop.Run(1f);
        Assert.Equal(EScreen.login, ScreenManager.current_screen.GetScreenType());
        Assert.Null(WindowManager.current_window);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    [Fact]
    public void The_free_spin_window_grants_free_spins_that_spins_spend_without_charge()
    {
        UISlotController slot = Slots();
        Player p = World.player;
        // As GetMarksByType and QAPanel give them: cells, a null, a cell on no GameObject.
        List<UIBarabanSprite> scatters = slot.barabans[0].GetComponentsInChildren<UIBarabanSprite>().Take(3).ToList();
        scatters.Add(null);
        scatters.Add(new UIBarabanSprite());
        WindowManager.show_window(EGameWindow.wnd_free_spin_animation, scatters);
        Assert.Equal(GameData.free_spins_count.ToString(), Find<UILabel>("free_spins_won").text);
        Commands.Run("click ok");
        EngineLoop.Run(1f);
        Assert.Equal(GameData.free_spins_count, p.get_free_spins_count());

        float coins = p.get_monets();
        float won = -1f;
        UISlotController.EventWin on_win = info => won = info.coins;
        UISlotController.OnWinEvent += on_win;
        try
        {
            UnityEngine.Random.InitState(1);
            Commands.Run("click spin");
            EngineLoop.Run(6f);
        }
        finally
        {
            UISlotController.OnWinEvent -= on_win;
        }
        Assert.Equal(GameData.free_spins_count - 1, p.get_free_spins_count());
        Assert.Equal(coins + won, p.get_monets());
    }

    [Fact]
    public void The_card_game_locks_the_cards_while_revealing_and_pays_a_multiple_of_the_stake()
    {
        Player p = World.player;
        float stake = p.get_last_bet() * p.get_last_bet_lines();
        float coins = p.get_monets();
        WindowManager.show_window(EGameWindow.wnd_bonus_game, new List<UIBarabanSprite>());
        EngineLoop.Run(0.5f);

        Commands.Run("click card_2");
        Assert.False(Find<Collider>("card_1").enabled);
        Assert.Equal(coins, p.get_monets());
        EngineLoop.Run(1f);
        float prize = p.get_monets() - coins;
        Assert.Contains((int)Math.Round(prize / stake), new[] { 2, 5, 10 });
        Assert.Equal(string.Format("{0:0.##}", prize), Find<UILabel>("card_2_prize").text);
        Assert.True(Find<Collider>("card_1").enabled);
        EngineLoop.Run(2f);
        Assert.Null(WindowManager.current_window);
    }

    [Fact]
    public void The_wheel_opened_by_the_ready_bonus_pays_through_showBonus_and_clears_the_lamps()
    {
        Player p = World.player;
        p.set_bonus_counter(3);
        Lobby();
        Assert.True(World.GetBool("WHEEL"));

        Commands.Run("click bonus");
        EngineLoop.Run(1f);
        Assert.Equal(EGameWindow.wnd_wheel_fortune, WindowManager.current_window.type);
        float coins = p.get_monets();
        Commands.Run("click wheel_spin");
        EngineLoop.Run(12f);

        Assert.Contains(p.get_monets() - coins, new Window_Wheel_Fortune().prizes);
        Assert.False(World.GetBool("WHEEL"));
        Assert.Equal(0, p.get_bonus_counter());
        foreach (string lamp in new[] { "lamp1", "lamp2", "lamp3" })
        {
            Assert.Equal("Ellipse light off", Find<UISprite>(lamp).spriteName);
        }
    }

    [Fact]
    public void The_bonus_becomes_ready_when_its_time_comes_and_pays_after_the_resync()
    {
        Player p = World.player;
        DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        p.set_bonus_time((int)(TimerManager.timeNow - epoch).TotalSeconds + 10);
        Lobby();
        UIButton button = Find<UIButton>("bonus");
        UILabel timer = Find<UILabel>("bonus_timer");
        Assert.False(button.isEnabled);
        Assert.StartsWith("00:00:0", timer.text);

        EngineLoop.Run(10f);
        Assert.True(button.isEnabled);
        Assert.Equal("READY", timer.text);

        float coins = p.get_monets();
        Commands.Run("click bonus");
        EngineLoop.Run(6f);
        Assert.Equal(coins + p.get_bonus_coins(), p.get_monets());
        Assert.Equal(1, p.get_bonus_counter());
        Assert.False(button.isEnabled);
        Assert.StartsWith("02:59:", timer.text);
    }
}
