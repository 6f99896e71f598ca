using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>
/// Screens, windows and the bonus clock through the first commit's callers, in the example's scene:
/// the window queue behind auto-spin, the error and connection windows, the timed bonus and the
/// wheel.
/// </summary>
public class ManagersTests
{
    public ManagersTests()
    {
        Fresh.Start("managers-tests");
    }

    static T Find<T>(string name) where T : Component
    {
        return Commands.Find(name).GetComponent<T>();
    }

    [Fact]
    public void Queued_windows_show_one_at_a_time_and_auto_spin_goes_on_after_the_last()
    {
        Fresh.Slots();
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
        UISlotController slot = Fresh.Slots();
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
        UISlotController slot = Fresh.Slots();
        Fresh.Rig("plum", "lemon");
        Application.internetReachability = NetworkReachability.NotReachable;
        Commands.Run("click spin");
        EngineLoop.Run(0.5f);
        Window_Connection_Lost lost = (Window_Connection_Lost)WindowManager.current_window.windowBase;
        Assert.Equal(EGameWindow.wnd_connection_lost, WindowManager.current_window.type);
        TweenValue[] reels = slot.barabans.Select(b => b.GetComponent<TweenValue>()).ToArray();
        Assert.All(reels, t => Assert.False(t.enabled));

        // Retry closes the window, whose close re-arms the check, then unfreezes the reels; so
        // while still offline the window comes back.
        Commands.Run("click retry");
        EngineLoop.Run(1f);
        Assert.True(lost == null);
        Assert.Equal(EGameWindow.wnd_connection_lost, WindowManager.current_window.type);

        // Back online, retry lets the spin run to its end, the reels' timeout moving on with them.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Commands.Run("click retry");
        EngineLoop.Run(0.5f);
        Assert.All(reels, t => Assert.True(t.enabled));
        Assert.True(UIBaraban.isAddDistance);
        EngineLoop.Run(5f);
        Assert.False(UISlotController.isPlaying);
        Assert.Null(WindowManager.current_window);

        // Leave cancels the uploads and goes back to login.
        Application.internetReachability = NetworkReachability.NotReachable;
        Commands.Run("click spin");
        EngineLoop.Run(0.5f);
        Commands.Run("click leave");
        Assert.All(World.player.currentTokenSources.Where(s => s != null), s => Assert.True(s.IsCancellationRequested));
        EngineLoop.Run(1f);
        Assert.Equal(EScreen.login, ScreenManager.current_screen.GetScreenType());
        Assert.Null(WindowManager.current_window);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    [Fact]
    public void The_timed_bonus_gets_READY_pays_after_the_resync_and_after_three_the_wheel_pays_and_clears_the_lamps()
    {
        // A new record's bonus is three hours on, on the game's clock.
        Player p = World.player;
        p.reset_next_bonus_time(false);
        Scene.Boot(Application.persistentDataPath);
        ScreenManager.load_screen(EScreen.lobby);
        EngineLoop.Run(1f);
        UIButton button = Find<UIButton>("bonus");
        UILabel timer = Find<UILabel>("bonus_timer");
        float coins = p.get_monets();
        for (int taken = 1; taken <= 4; taken++)
        {
            Assert.False(button.isEnabled);
            Assert.StartsWith("02:59:", timer.text);
            // Ten seconds before the bonus time, the countdown runs to READY.
            TimerManager.timeNow = p.get_next_bonus_time().AddSeconds(-10);
            EngineLoop.Run(11f);
            Assert.True(button.isEnabled);
            Assert.Equal("READY", timer.text);
            if (taken == 4)
            {
                break;
            }
            // The click re-syncs the time with the server, then pays and lights one lamp more; the
            // next bonus is three hours after the server's time. While it pays, the bonus panel
            // covers the lobby, so more clicks reach nothing.
            Commands.Run("click bonus");
            Commands.Run("click bonus");
            Commands.Run("click bonus");
            EngineLoop.Run(6f);
            Assert.InRange((p.get_next_bonus_time() - DateTime.UtcNow).TotalHours, 2.9, 3.1);
            Assert.Equal(coins + taken * GameData.bonus_coins, p.get_monets());
            Assert.Equal(taken, p.get_bonus_counter());
            Assert.Equal("Ellipse light on", Find<UISprite>("lamp" + taken).spriteName);
        }

        // The fourth is the wheel: its prize pays through showBonus, which clears the lamps.
        Assert.True(World.GetBool("WHEEL"));
        Assert.Equal("WHEEL", Find<UILabel>("bonus_label").text);
        Commands.Run("click bonus");
        EngineLoop.Run(1f);
        Assert.Equal(EGameWindow.wnd_wheel_fortune, WindowManager.current_window.type);
        coins = p.get_monets();
        Commands.Run("click wheel_spin");
        EngineLoop.Run(12f);
        Assert.Contains(p.get_monets() - coins, new Window_Wheel_Fortune().prizes);
        Assert.False(World.GetBool("WHEEL"));
        Assert.Equal(0, p.get_bonus_counter());
        Assert.All(new[] { "lamp1", "lamp2", "lamp3" }, lamp => Assert.Equal("Ellipse light off", Find<UISprite>(lamp).spriteName));
        Assert.False(button.isEnabled);
    }
}
