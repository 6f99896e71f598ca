using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What a new start of the program has, on a fresh data folder: the tests share one process, so
/// the scene and the game's statics are set back before each.
/// </summary>
static class Fresh
{
    public static void Start(string folder)
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), folder, Guid.NewGuid().ToString("N"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        EngineLoop.Reset();
        World.player = new Player();
        World.AnonymousRealUserId = "guest";
        AssetsDownloader.DownloadTasks.Clear();
        AssetsDownloader.LobbySounds = new List<string> { "1" };
        UISpinButton.m_autoMode = false;
        UIBaraban.countTime = true;
        CardDeckInterface.isListenInput = true;
    }
}
