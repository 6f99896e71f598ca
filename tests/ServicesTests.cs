using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The back-end stand-ins through the first commit's callers: game 1's assets and the lobby tracks from the
/// Storage replacement (AssetsDownloader), and the promo list from the promo server (PromoController, PromoCacher).
/// </summary>
public class ServicesTests
{
    public ServicesTests()
    {
        Fresh.Start("services-tests");
        StorageServer.Register();
        PromoServer.Register();
    }

    static void AddDownloader()
    {
        GameObject go = new GameObject("downloader");
        go.AddComponent<ResourcesManager>().sounds = new List<AudioClip>();
        go.AddComponent<AssetsDownloader>();
    }

    [Fact]
    public void Game_1_is_downloaded_from_storage()
    {
        AddDownloader();
        AssetsDownloader.Download(null, null, 1);
        EngineLoop.Run(10f);

        string game = Path.Combine(Application.persistentDataPath, "game1");
        string[] files = Directory.GetFiles(game).Select(Path.GetFileName).ToArray();
        Assert.Equal(16, files.Length);
        Assert.Equal(10, files.Count(f => f.EndsWith(".webp")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "storage", "1_MarksAtlas.png")),
            File.ReadAllBytes(Path.Combine(game, "MarksAtlas.webp")));
        Assert.True(World.GetBool("finish_download_1"));
        Assert.Empty(AssetsDownloader.DownloadTasks);
    }

    [Fact]
    public void Lobby_tracks_are_downloaded_once_and_join_the_lobby_choice()
    {
        string[] tracks = { "1", "2", "3", "4", "5", "6", "7" };
        AddDownloader();
        EngineLoop.Run(2f);
        Assert.Equal(tracks, AssetsDownloader.LobbySounds.OrderBy(s => s));
        Assert.Equal(tracks.Skip(1), ResourcesManager.instance.sounds.Select(c => c.name).OrderBy(s => s));

        // The next start finds them on disk: no network needed.
        EngineLoop.Reset();
        AssetsDownloader.LobbySounds = new List<string> { "1" };
        Application.internetReachability = NetworkReachability.NotReachable;
        AddDownloader();
        EngineLoop.Run(2f);
        Assert.Equal(tracks, AssetsDownloader.LobbySounds.OrderBy(s => s));
    }

    [Fact]
    public void Promo_list_is_cached_and_the_promo_button_shows()
    {
        int ready = 0;
        Action count = () => ready++;
        PromoCacher.OnPromoReady += count;
        GameObject button = new GameObject("button_promo");
        new GameObject("promo").AddComponent<PromoController>().button_promo = button;
        EngineLoop.Run(1f);
        PromoCacher.OnPromoReady -= count;

        Assert.Equal(1, ready);
        Assert.True(button.activeSelf);
        // The game's own entry among the dev apps is left out.
        Assert.Equal(new[] { "1__Lucky Farm.data", "2__Gem Rush.data", "3__Poker Night.data" },
            Directory.GetFiles(PromoController.FullPath).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal("https://store.example/app/com.example.poker False com.example.poker dev_app", PlayerPrefs.GetString("3__Poker Night.data"));
        Assert.Equal(15, PlayerPrefs.GetInt(Player.AD_EVERY_SPIN));
        Assert.Equal(3, PlayerPrefs.GetInt(PromoController.REQUEST_SIZE_KEY));
        Assert.Equal(1, PlayerPrefs.GetInt(PromoController.HAS_NEW_APPS));

        // With a fresh cache the next lobby shows the button at once, with no new request.
        EngineLoop.Reset();
        button = new GameObject("button_promo");
        new GameObject("promo").AddComponent<PromoController>().button_promo = button;
        EngineLoop.Tick(0.05f);
        Assert.True(button.activeSelf);
        Assert.DoesNotContain(EngineLoop.SceneObjects, o => o.name == "Temp promo cacher");
    }
}
