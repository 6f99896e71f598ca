using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// What a new start of the program has: the tests share one process, so the scene and the game's
/// statics are set back before each; and the scenes the tests share.
/// </summary>
static class Fresh
{
    /// <summary>
    /// A new start on a fresh data folder.
    /// </summary>
    public static void Start(string folder)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), folder, Guid.NewGuid().ToString("N"));
        Restart();
    }

    /// <summary>
    /// A new start on the same data folder: a new process has fresh statics.
    /// </summary>
    public static void Restart()
    {
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineLoop.Reset();
        World.player = new Player();
        World.AnonymousRealUserId = "guest";
        AssetsDownloader.DownloadTasks.Clear();
        AssetsDownloader.LobbySounds = new List<string> { "1" };
        UISpinButton.m_autoMode = false;
        UIBaraban.countTime = true;
        CardDeckInterface.isListenInput = true;
        FB.cancelLogin = false;
        // The game's clock, until a sync sets it from the server.
        TimerManager.timeNow = new DateTime(2024, 1, 1, 12, 0, 0, DateTimeKind.Utc);
    }

    /// <summary>
    /// The example's scene (Scene.Boot) on the slots screen of game 1, its assets taken as downloaded.
    /// </summary>
    public static UISlotController Slots()
    {
        Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "game1"));
        Scene.Boot(Application.persistentDataPath);
        ScreenManager.load_screen(EScreen.slots, 1);
        EngineLoop.Run(1f);
        return UISlotController.instance;
    }

    /// <summary>
    /// The slot's reel panel alone, which reads vk1 into its model as the slot does.
    /// </summary>
    public static UISlotController Reels()
    {
        SlotConfig.OnSlotConfig -= NoListener;
        SlotConfig.OnSlotConfig += NoListener;
        GameObject go = new GameObject("reels");
        go.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 1024, 510);
        UISlotController slot = go.AddComponent<UISlotController>();
        slot.m_lines_manager = new GameObject("paylines").AddComponent<UILinesManager>();
        EngineLoop.Tick(0.05f);
        return slot;
    }

    // SlotConfig raises OnSlotConfig unchecked; in the game LinesCountManager listens.
    static void NoListener()
    {
    }

    /// <summary>
    /// Makes every reel strip of the slot on screen hold only the given marks, reel by reel (the
    /// last one repeats).
    /// </summary>
    public static void Rig(params string[] marks)
    {
        SlotModel model = (SlotModel)typeof(UISlotController).GetField("m_slot", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UISlotController.instance);
        foreach (BarabanInfo reel in model.barabans_info.Values)
        {
            string name = marks[Math.Min(reel.id, marks.Length - 1)];
            byte id = model.marks_info.Values.First(m => m.spriteName == name).id;
            reel.marks = Enumerable.Repeat(id, reel.marks.Length).ToArray();
        }
    }
}
