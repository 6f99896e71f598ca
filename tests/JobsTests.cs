using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of JOBS.md as a player runs them: the example's scene (Scene.Boot), its commands and the
/// frame loop, from the click that starts a job to what the screen, the log or the database shows.
/// </summary>
public class JobsTests
{
    readonly string data = Path.Combine(Path.GetTempPath(), "jobs-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter log = new StringWriter();

    public JobsTests()
    {
        Console.SetOut(log);
        Boot();
    }

    /// <summary>
    /// A start of the program on the test's data folder: a new process has fresh statics.
    /// </summary>
    void Boot()
    {
        EngineLoop.Reset();
        World.player = new Player();
        AssetsDownloader.DownloadTasks.Clear();
        AssetsDownloader.LobbySounds = new List<string> { "1" };
        UISpinButton.AutoMode = false;
        UIBaraban.countTime = true;
        CardDeckInterface.isListenInput = true;
        FB.cancelLogin = false;
        Scene.Boot(data);
    }

    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Run(line);
        }
    }

    static T Get<T>(string name)
    {
        return Commands.Find(name).GetComponent<T>();
    }

    static string Text(string name)
    {
        GameObject go = Commands.Find(name);
        return go.GetComponent<UILabel>() != null ? go.GetComponent<UILabel>().text : go.GetComponent<TMPro.TextMeshPro>().text;
    }

    static EScreen Screen()
    {
        return ScreenManager.current_screen.GetScreenType();
    }

    static string Window()
    {
        WindowData w = WindowManager.current_window;
        return w == null ? null : w.type.ToString();
    }

    static Player P
    {
        get { return World.player; }
    }

    void Guest()
    {
        Run("click guest", "wait 12");
        Assert.Equal(EScreen.lobby, Screen());
    }

    void Slots()
    {
        Guest();
        Run("click play", "wait 1");
        Assert.Equal(EScreen.slots, Screen());
    }

    /// <summary>
    /// The slot's model (its reel strips), which UISlotController keeps private.
    /// </summary>
    static SlotModel Model()
    {
        return (SlotModel)typeof(UISlotController).GetField("m_slot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UISlotController.instance);
    }

    /// <summary>
    /// Makes every reel strip hold only the given marks, reel by reel (the last one repeats).
    /// </summary>
    static void Rig(params string[] marks)
    {
        SlotModel model = Model();
        foreach (BarabanInfo reel in model.barabans_info.Values)
        {
            string name = marks[Math.Min(reel.id, marks.Length - 1)];
            byte id = model.marks_info.Values.First(m => m.spriteName == name).id;
            reel.marks = Enumerable.Repeat(id, reel.marks.Length).ToArray();
        }
    }

    [Fact]
    public void A_spin_charges_the_stake_stops_the_reels_on_the_result_and_pays_the_won_lines()
    {
        Slots();
        Run("click lines_max", "click bet_max");
        float coins = P.get_monets();
        float stake = P.get_last_bet() * P.get_last_bet_lines();
        Rig("cherry", "cherry", "cherry", "lemon");

        Run("click spin", "wait 0.2");
        Assert.Equal(coins - stake, P.get_monets(), 3);
        Assert.Equal(stake, P.get_experience(), 3);
        Run("wait 5");

        // Three cherries on each of the 5 lines: 5 x bet each.
        float win = 5 * 5 * P.get_last_bet();
        Assert.Equal(coins - stake + win, P.get_monets(), 3);
        Assert.Equal(win.ToString("0.##"), Text("win"));
        foreach (UIBaraban reel in UISlotController.instance.barabans)
        {
            Assert.Equal(Enumerable.Repeat(reel.id < 3 ? "cherry" : "lemon", 3), Commands.ReelMarks(reel));
        }
        Assert.Contains("[audio] play cash", log.ToString());
    }
}
