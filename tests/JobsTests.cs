/*
 * Drives the game end to end through text commands. Each test boots the scene in the constructor
 * and feeds command lines such as clicks, waits and offline toggles through Run. It then checks
 * the screen type, the open window, label texts, player values, files under the persistent data
 * folder and the captured console output. Db reads database.json from disk on every call, so it
 * sees whatever the last frames wrote. Slots builds on Guest, and Boot repeats the start so a test
 * can check what survives a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Facebook.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's jobs as a player runs them: the example's scene (Scene.Boot), its commands and the
/// frame loop, from the click that starts a job to what the screen, the log or the database shows.
/// </summary>
public class JobsTests
{
    /// <summary>
    /// Collects all console output from construction on, so tests can search it for markers such as
    /// the exit dialog or ads lines. Nothing here clears it, so counts read from it are cumulative
    /// and tests compare values taken before and after.
    /// </summary>
    readonly StringWriter log = new StringWriter();

    public JobsTests()
    {
        // Redirected before the boot, so the boot's own output lands in log too.
        Console.SetOut(log);
        // xUnit builds a new instance for each test, so this start and the boot below run before
        // every test, with the same label.
        Fresh.Start("jobs-tests");
        // Boots on the persistent data folder, the same folder that Db, the download checks and
        // Boot read.
        Scene.Boot(Application.persistentDataPath);
    }

    /// <summary>
    /// A new start of the program on the test's data folder.
    /// </summary>
    static void Boot()
    {
        // Unlike the constructor this does not call Console.SetOut again, so log keeps collecting
        // across the restart.
        Fresh.Restart();
        // Same folder, so the new start finds the files and database that earlier frames wrote.
        Scene.Boot(Application.persistentDataPath);
    }

    /// <summary>
    /// Lines run in order, so the order of clicks and waits inside one call is the order in which
    /// they happen in the game.
    /// </summary>
    static void Run(params string[] lines)
    {
        foreach (string line in lines)
        {
            Commands.Run(line);
        }
    }

    /// <summary>
    /// Runs frames until done holds, for at most 5 s.
    /// </summary>
    static void WaitUntil(Func<bool> done)
    {
        // done is checked before each wait, so the loop returns at once if it already holds. 100
        // steps of 0.05 s make the 5 s cap, after which the loop returns quietly and the test's
        // next assertion catches the failure.
        for (int i = 0; i < 100 && !done(); i++)
        {
            Run("wait 0.05");
        }
    }

    static T Get<T>(string name)
    {
        return Commands.Find(name).GetComponent<T>();
    }

    static string Text(string name)
    {
        GameObject go = Commands.Find(name);
        // Prefers a UILabel and falls back to a TextMeshPro. An object with neither therefore
        // fails on the second lookup instead of returning null.
        return go.GetComponent<UILabel>() != null ? go.GetComponent<UILabel>().text : go.GetComponent<TMPro.TextMeshPro>().text;
    }

    static EScreen Screen()
    {
        return ScreenManager.current_screen.GetScreenType();
    }

    static string Window()
    {
        WindowData w = WindowManager.current_window;
        // Null when no window is open, so Assert.Null(Window()) means every window has closed.
        // Otherwise this returns the type's name, such as wnd_error.
        return w == null ? null : w.type.ToString();
    }

    static Player P
    {
        // Read on each access, so after Boot it is the player from the new start, not the earlier
        // one.
        get { return World.player; }
    }

    void Guest()
    {
        // Twelve seconds cover the sign-in and the loading before the lobby check.
        Run("click guest", "wait 12");
        Assert.Equal(EScreen.lobby, Screen());
    }

    void Slots()
    {
        Guest();
        // Every Slots test therefore starts signed in as a guest; one second of frames opens the
        // first game.
        Run("click play", "wait 1");
        Assert.Equal(EScreen.slots, Screen());
    }

    static string Db(params string[] path)
    {
        // Parsed fresh from disk. path walks nested keys, e.g. users, then the device id, then
        // money.
        System.Text.Json.Nodes.JsonNode node = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "database.json")));
        foreach (string key in path)
        {
            // A missing key makes node null, and ?[] keeps it null for the rest of the path, so
            // the result is null instead of an exception.
            node = node?[key];
        }
        // Values come back as their JSON text, e.g. 1000 for a number, which is why callers
        // compare against strings or parse the result.
        return node?.ToString();
    }

    [Fact]
    public void Guest_sign_in_downloads_game_1_writes_a_new_record_and_the_next_guest_sign_in_loads_it()
    {
        // No wait after the click, so the loop below can sample every frame of the loading screen.
        Run("click guest");
        List<float> bar = new List<float>();
        HashSet<string> status = new HashSet<string>();
        // Stops on leaving login or once Time.time reaches 30 s. A stuck loading thus ends the
        // loop and fails the lobby assertion.
        while (Screen() == EScreen.login && Time.time < 30)
        {
            Run("wait 0.05");
            // Samples only while still on login, because after the switch the bar and status label
            // are gone.
            if (Screen() == EScreen.login)
            {
                bar.Add(Get<UISlider>("loading_bar").value);
                status.Add(Text("status"));
            }
        }
        Assert.Equal(EScreen.lobby, Screen());
        // It only rises, through the stages' floors (0.66 gives way to 0.77 in the same frame).
        Assert.Equal(bar.OrderBy(v => v), bar);
        // Each of 0.33, 0.77, 0.88 and 1 must appear among the sampled values; the samples may
        // hold other values too.
        Assert.Subset(new HashSet<float>(bar), new HashSet<float> { 0.33f, 0.77f, 0.88f, 1f });
        // Two or more distinct texts show that the status label changed during loading.
        Assert.True(status.Count >= 2);
        // The new guest record is keyed by the device id and starts at 1000 coins.
        Assert.Equal("1000", Db("users", SystemInfo.deviceUniqueIdentifier, "money"));
        // Game 1 was downloaded from Storage on the way: its 16 files, the .png ones kept as .webp.
        string game = Path.Combine(Application.persistentDataPath, "game1");
        string[] files = Directory.GetFiles(game).Select(Path.GetFileName).ToArray();
        Assert.Equal(16, files.Length);
        Assert.Equal(10, files.Count(f => f.EndsWith(".webp")));
        // Byte equality shows the stored file kept the downloaded bytes unchanged; only its
        // extension differs.
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "storage", "1_MarksAtlas.png")),
            File.ReadAllBytes(Path.Combine(game, "MarksAtlas.webp")));
        Assert.True(World.GetBool("finish_download_1"));
        // No task is still pending once the lobby shows.
        Assert.Empty(AssetsDownloader.DownloadTasks);

        // The first bonus (three hours on) is taken, so the record changes; the next start reads it.
        TimerManager.timeNow = P.get_next_bonus_time();
        // The one-second wait before the click lets the lobby's countdown see the moved clock; six
        // seconds let the payout finish.
        Run("wait 1", "click bonus", "wait 6");
        Assert.Equal(1000 + GameData.bonus_coins, P.get_monets());
        World.instance.auth.SignOut();
        Boot();
        // After sign-out and restart, before any sign-in, the player holds the 1000 default. Only
        // the guest sign-in below loads the saved record with the bonus.
        Assert.Equal(1000f, P.get_monets());
        Guest();
        Assert.Equal(1000 + GameData.bonus_coins, P.get_monets());
        // The count of taken bonuses is saved in the record as well.
        Assert.Equal(1, P.get_bonus_counter());
    }

    [Fact]
    public void A_first_Facebook_sign_in_takes_the_guest_progress_links_the_device_and_pays_the_bonus()
    {
        Slots();
        // Rig fixes the reels before the spin, so the guest balance after it is settled the same
        // way each run.
        Fresh.Rig("plum", "lemon");
        Run("click spin", "wait 5");
        // Read after the spin has ended; this is the guest progress the Facebook account must take
        // over.
        float guest = P.get_monets();
        World.instance.auth.SignOut();
        // Restarted after sign-out, so the next click is a first Facebook sign-in on a device that
        // already has a guest record.
        Boot();

        Run("click facebook", "wait 12");
        Assert.Equal(EScreen.lobby, Screen());
        Assert.Equal("wnd_bonus", Window());
        Assert.Contains("1000", Text("message"));
        // Precision 3 compares to three decimal places, since balances are floats.
        Assert.Equal(guest + 1000, P.get_monets(), 3);
        string fb = World.user.UserId;
        Assert.False(World.user.IsAnonymous);
        // The device's record now points at the Facebook user id, which links the two.
        Assert.Equal(fb, Db("users", SystemInfo.deviceUniqueIdentifier, "facebook_user"));
        // The Facebook user's own record holds guest coins plus the 1000 bonus. It is compared as
        // doubles to two places because Db returns text.
        Assert.Equal((double)(guest + 1000), double.Parse(Db("users", fb, "money")), 2);
    }

    [Fact]
    public void Login_failures_cancel_the_loading_and_back_asks_to_exit()
    {
        FB.cancelLogin = true;
        // A cancelled login returns at once to the sign-in state: the status shows LATER again and
        // the guest button is enabled.
        Run("click facebook", "wait 1");
        Assert.Equal("[u]LATER[/u]", Text("status"));
        Assert.True(Get<UIButton>("guest").isEnabled);

        // A sign-in that fails (the Facebook session ends before it reaches the server) and a refused
        // users read show the error window and give the buttons back.
        FB.cancelLogin = false;
        // Offline right after the click, then the Facebook session is ended before going back
        // online, so the sign-in fails instead of completing.
        Run("offline", "click facebook", "wait 1");
        FB.LogOut();
        Run("online");
        Assert.Equal("wnd_error", Window());
        Assert.True(Get<UIButton>("guest").isEnabled);
        // Both windows are dismissed before the next case.
        Run("click ok", "wait 1", "click close", "wait 1");
        // Reads are refused for this one sign-in only and allowed again before the assertions, so
        // later steps are unaffected.
        Firebase.Database.FirebaseDatabase.refuseReads = true;
        Run("click guest", "wait 12");
        Firebase.Database.FirebaseDatabase.refuseReads = false;
        Assert.Equal("wnd_error", Window());
        Assert.True(Get<UIButton>("guest").isEnabled);
        // The loading bar is gone, which shows the loading was cancelled and not just paused.
        Assert.Null(Commands.Find("loading_bar"));
        Run("click ok", "wait 1");

        // Going offline right after the guest click brings the notification window instead of the
        // error window.
        Run("click guest", "offline", "wait 1");
        Assert.Equal("wnd_notification", Window());
        Run("click leave", "wait 1");
        Assert.Null(Window());
        Assert.Equal("[u]LATER[/u]", Text("status"));
        Assert.True(Get<UIButton>("guest").isEnabled);
        // Leaving signs nothing in, so World.user stays null.
        Assert.Null(World.user);

        Run("back");
        // On login with no window open, back is answered by the exit dialog, which is seen only in
        // the log.
        Assert.Contains("[android] exit dialog", log.ToString());
        Run("online");

        // A failed task: a first Facebook sign-in whose bonus window fails to build makes the last
        // loading task throw; the error window's OK cancels the loading.
        FB.cancelLogin = false;
        // The bonus window's prefab now throws, so the first Facebook sign-in fails at its last
        // loading step, where that window is built.
        Resources.RegisterPrefab("Windows/wnd_bonus", () => throw new InvalidOperationException("broken prefab"));
        Run("click facebook", "wait 12");
        Assert.Equal("wnd_error", Window());
        Run("click ok", "wait 1");
        Assert.Null(Window());
        Assert.Equal("[u]LATER[/u]", Text("status"));
        Assert.Null(World.user);
        // A guest sign-in still works after the cancelled loading.
        Guest();
        // A new start registers the scene's windows again.
        Boot();
    }

    [Fact]
    public void The_lobby_gets_its_tracks_once_plays_one_and_its_video_button_follows_the_ads()
    {
        // Compared against sorted lists, so the order in which the tracks arrive does not matter.
        string[] tracks = { "1", "2", "3", "4", "5", "6", "7" };
        // Offline at the start, the tracks fail and none is kept.
        Run("offline", "wait 1");
        Assert.Equal(new[] { "1" }, AssetsDownloader.LobbySounds);
        Boot();
        Guest();
        Assert.Equal(tracks, AssetsDownloader.LobbySounds.OrderBy(s => s));
        // Tracks 2 to 7 must all be among the loaded sound names; other sounds may be loaded too.
        Assert.Superset(new HashSet<string>(tracks.Skip(1)), new HashSet<string>(ResourcesManager.instance.sounds.Select(c => c.name)));
        // At least one played clip is a lobby track.
        Assert.Contains(AudioSource.playedClips, c => AssetsDownloader.LobbySounds.Contains(c));
        Assert.False(Get<UIButton>("video").isEnabled);
        // The disabled video button also appears in the Show listing of buttons that are off.
        Assert.Matches("buttons off: .*\\bvideo\\b", Commands.Show());

        // The next start takes them from disk: offline, the files stay whole.
        Boot();
        // Offline for the whole second start, so the full list can only come from the files saved
        // earlier.
        Run("offline", "wait 2");
        Assert.Equal(tracks, AssetsDownloader.LobbySounds.OrderBy(s => s));
        // Byte equality with the source shows the last track was saved whole.
        Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "storage", "7.mp3")),
            File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "music", "7.mp3")));
    }

    [Fact]
    public void Play_opens_game_1_with_its_downloaded_art_and_sounds()
    {
        Slots();
        // LoadImage resizes this 1x1 texture to the image's real size, which gives the width to
        // compare with the slot's atlas.
        Texture2D marks = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        marks.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "game1", "MarksAtlas.webp")));
        Assert.Equal(marks.width, UISlotController.instance.marksAtlas.texture.width);
        Assert.NotNull(UISlotController.instance.winSprite);
        Assert.Contains("GameMusic", AudioSource.playedClips);
        // Five reels; Show lists each one, and reel4 is the last because ids start at 0.
        Assert.Equal(5, UISlotController.instance.barabans.Length);
        Assert.Contains("reel4: ", Commands.Show());
    }

    [Fact]
    public void A_game_card_shows_its_lock_downloads_with_progress_stops_and_opens_its_slot()
    {
        // A new player at level 3: game 2 is free to download, game 3 locked until level 6.
        P.set_level(3);
        Guest();
        Assert.Equal("6", Text("lock3_level"));
        Run("click game3", "wait 0.5");
        // Clicking a locked card moves the info bar to this position and starts no download.
        Assert.Equal(new Vector3(-40, -191), Commands.Find("info_bar").transform.localPosition);
        Assert.Empty(AssetsDownloader.DownloadTasks);

        // Clicking a free card starts its download at once: the progress shows and the icon's
        // sprite turns to stop.
        Run("click game2");
        Assert.True(Commands.Find("progress2").activeInHierarchy);
        Assert.Equal("stop download", Get<UISprite>("download2").spriteName);
        // A click on the icon stops the download, which removes both its task and the progress
        // object.
        Run("click download2");
        Assert.Empty(AssetsDownloader.DownloadTasks);
        Assert.Null(Commands.Find("progress2"));

        // Left after 12 files, the download starts again at the 13th.
        string game2 = Path.Combine(Application.persistentDataPath, "game2");
        Run("click game2");
        // Waits until at least 12 files are on disk, bounded by the 5 s cap of WaitUntil.
        WaitUntil(() => Directory.Exists(game2) && Directory.GetFiles(game2).Length >= 12);
        // Goes offline, leaves from the notification, comes back online, and a new click restarts
        // the download after the saved files.
        Run("offline", "wait 1", "click leave", "wait 1", "online", "click game2");

        // The connection lost in the middle: retry resumes at the failed file.
        WaitUntil(() => Directory.GetFiles(game2).Length >= 14);
        Run("offline", "wait 1");
        // A connection lost during a download brings the connection-lost window, not the
        // notification used at sign-in.
        Assert.Equal("wnd_connection_lost", Window());
        Run("online", "click retry", "wait 10");
        // All sixteen files are present after the retry.
        Assert.Equal(16, Directory.GetFiles(game2).Length);
        Assert.True(World.GetBool("finish_download_2"));
        // A finished game's card has no download button; clicking it opens the slots with config
        // 2.
        Assert.Null(Commands.Find("download2"));
        Run("click game2", "wait 1");
        Assert.Equal(EScreen.slots, Screen());
        Assert.Equal("2", UISlotController.instance.config);
    }

    [Fact]
    public void The_promo_list_is_cached_the_promo_button_lists_it_and_a_promo_opens_its_link()
    {
        int ready = 0;
        Action count = () => ready++;
        // Counts ready events. It is removed before the end so the static event keeps no handler
        // from this test.
        PromoCacher.OnPromoReady += count;
        Guest();
        // The game's own entry among the dev apps is left out.
        Assert.Equal(new[] { "1__Lucky Farm.data", "2__Gem Rush.data", "3__Poker Night.data" },
            Directory.GetFiles(PromoController.FullPath).Select(Path.GetFileName).OrderBy(f => f));
        Assert.Equal("https://store.example/app/com.example.poker False com.example.poker dev_app", PlayerPrefs.GetString("3__Poker Night.data"));
        // Settings that came with the list are kept in PlayerPrefs: ad interval 15, request size 3
        // and the new-apps flag.
        Assert.Equal(15, PlayerPrefs.GetInt(Player.AD_EVERY_SPIN));
        Assert.Equal(3, PlayerPrefs.GetInt(PromoController.REQUEST_SIZE_KEY));
        Assert.Equal(1, PlayerPrefs.GetInt(PromoController.HAS_NEW_APPS));

        Run("click promo_button", "wait 1");
        Assert.Equal("wnd_promo", Window());
        // Each entry's title is shown on its own item, in list order.
        Assert.Equal(new[] { "Lucky Farm", "Gem Rush", "Poker Night" }, new[] { 1, 2, 3 }.Select(n => Text("promo_" + n)));
        // Three entries, so there is no fourth item.
        Assert.Null(Commands.Find("promo_4"));
        Run("click promo_2");
        // Clicking an item logs the link it opens.
        Assert.Contains("[promo] open https://store.example/app/com.example.gemrush", log.ToString());

        // With a fresh cache the next lobby shows the button with no new request.
        Run("back", "wait 1", "click play", "wait 1", "back", "wait 1");
        Assert.Equal(EScreen.lobby, Screen());
        // Still 1: the second lobby used the cache and raised no ready event.
        Assert.Equal(1, ready);
        Assert.NotNull(Commands.Find("promo_button"));

        // Once the cache is old, an image that fails leaves the others cached and still ends the caching.
        PlayerPrefs.DeleteKey(PromoController.TIMER_KEY);
        string promo = Path.Combine(AppContext.BaseDirectory, "promo");
        // The server now answers null for the gem_rush image and, for any other URL, the promo
        // folder's file named by the URL with its query string cut off.
        WWW.RegisterServer(PromoServer.Host, url => url.EndsWith("gem_rush.png") ? null : File.ReadAllBytes(Path.Combine(promo, Path.GetFileName(url.Split('?')[0]))));
        // With the timer key deleted, this lobby visit caches the list again.
        Run("click play", "wait 1", "back", "wait 1");
        PromoServer.Register();
        PromoCacher.OnPromoReady -= count;
        // A second ready event shows the caching ended despite the failed image.
        Assert.Equal(2, ready);
        Assert.Null(Commands.Find("Temp promo cacher"));
        // Two files are left on disk, one fewer than the three before.
        Assert.Equal(2, Directory.GetFiles(PromoController.FullPath).Length);
    }

    [Fact]
    public void A_spin_charges_the_stake_stops_the_reels_on_the_result_and_pays_the_won_lines()
    {
        Slots();
        // Maximum lines and bet make the stake, bet times lines, as large as this level allows.
        Run("click lines_max", "click bet_max");
        float coins = P.get_monets();
        float stake = P.get_last_bet() * P.get_last_bet_lines();
        Fresh.Rig("cherry", "cherry", "cherry", "lemon");
        List<int> stopped = new List<int>();
        // Records reel ids in the order their stop events fire.
        UIBaraban.EventBaraban on_stop = reel => stopped.Add(reel.id);
        UIBaraban.OnBarababanStop += on_stop;

        Run("click spin", "wait 0.2");
        Assert.Equal(coins - stake, P.get_monets(), 3);
        // Within 0.2 s the stake is charged and added to experience, before any reel stops.
        Assert.Equal(stake, P.get_experience(), 3);
        Run("wait 5");
        UIBaraban.OnBarababanStop -= on_stop;
        // Reels stop left to right, ids 0 to 4.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, stopped);

        // Three cherries on each of the 5 lines: 5 x bet each.
        float win = 5 * 5 * P.get_last_bet();
        // For example, a bet of 2 pays 5 x 5 x 2 = 50, added after the stake was taken.
        Assert.Equal(coins - stake + win, P.get_monets(), 3);
        // The label uses 0.##, so 50 shows as 50 and 12.5 as 12.5.
        Assert.Equal(win.ToString("0.##"), Text("win"));
        foreach (UIBaraban reel in UISlotController.instance.barabans)
        {
            // The result in view, one cell (170) apart, the reel's tween gone.
            Assert.Equal(Enumerable.Repeat(reel.id < 3 ? "cherry" : "lemon", 3), Commands.ReelMarks(reel));
            // Only sprites within half the visible height count; rounded to two places, they sit
            // at 170, 0 and -170.
            Assert.Equal(new[] { 170.0, 0.0, -170.0 }, reel.GetComponentsInChildren<UIBarabanSprite>().Select(c => Math.Round(c.transform.localPosition.y, 2))
                .Where(y => Math.Abs(y) < reel.visible_size.y / 2f).OrderByDescending(y => y));
            Assert.Null(reel.GetComponent<TweenValue>());
        }
        // A win plays the cash sound, seen in the log.
        Assert.Contains("[audio] play cash", log.ToString());
    }

    [Fact]
    public void Stop_ends_the_spin_early_once_the_uploads_succeed()
    {
        Slots();
        Fresh.Rig("plum", "lemon");
        Run("click spin", "wait 2");
        Assert.True(UISlotController.isPlaying);
        // The first spin is still playing at 2 s and has ended by 5 s, so its uploads have
        // finished before the second spin.
        Run("wait 3");

        Run("click spin", "wait 0.3");
        Assert.Equal("STOP", Text("spin_label"));
        // At 0.3 s the label reads STOP; a second click then ends the spin within 1.6 s.
        Run("click spin", "wait 1.6");
        Assert.False(UISlotController.isPlaying);
        // StartsWith, since the label may carry more text after SPIN.
        Assert.StartsWith("SPIN", Text("spin_label"));
        Assert.True(Get<UIButton>("spin").isEnabled);
    }

    [Fact]
    public void Auto_spin_from_a_hold_or_the_panel_spins_on_until_a_press_or_back()
    {
        Slots();
        float stake = P.get_last_bet() * P.get_last_bet_lines();
        Fresh.Rig("plum", "lemon");
        // Holding the button for 1.2 s turns on auto mode, which locks the bet controls.
        Run("press spin", "wait 1.2");
        Assert.True(UISpinButton.AutoMode);
        Assert.Contains("auto_label: \"AUTO\"", Commands.Show());
        Assert.False(Get<Collider>("bet_plus").enabled);
        Run("release spin", "wait 10");
        // Ten seconds reach at least three stakes of experience; the 0.001 margin allows for float
        // rounding.
        Assert.True(P.get_experience() >= 3 * stake - 0.001f);

        // A press reaches the button only while it takes one.
        WaitUntil(() => Get<UIButton>("spin").isEnabled);
        Run("press spin", "wait 5");
        Assert.False(UISpinButton.AutoMode);
        float spun = P.get_experience();
        Run("release spin", "wait 3");
        // No spin is charged after the release, so experience stays where it was.
        Assert.Equal(spun, P.get_experience());
        Assert.True(Get<Collider>("bet_plus").enabled);

        // Choosing the panel's 25 option starts auto mode and closes the panel.
        Run("click auto", "wait 0.5", "click auto_25", "wait 0.5");
        Assert.True(UISpinButton.AutoMode);
        Assert.Null(Commands.Find("auto_panel"));
        // Back ends auto mode but stays on the slots screen.
        Run("back", "wait 5");
        Assert.False(UISpinButton.AutoMode);
        Assert.Equal(EScreen.slots, Screen());

        // A counted option stops after its last spin and leaves the button to the player.
        int spins = AudioSource.playedClips.Count;
        Run("click auto", "wait 0.5", "click auto_25", "wait 90");
        // Counts Spin Button clips played after the earlier total: exactly 25 within 90 s.
        Assert.Equal(25, AudioSource.playedClips.Skip(spins).Count(c => c == "Spin Button"));
        Assert.False(UISpinButton.AutoMode);
        Assert.True(Get<UIButton>("spin").isEnabled);
    }

    [Fact]
    public void A_spin_beyond_the_balance_opens_out_of_coins_and_is_cancelled()
    {
        Slots();
        // 0.05 coins is below the stake, so the spin is refused with the balance unchanged.
        P.set_monets(0.05f);
        Run("click spin", "wait 0.5");
        Assert.Equal("wnd_out_of_coins", Window());
        Assert.False(UISlotController.isPlaying);
        Assert.Equal(0.05f, P.get_monets());
        Assert.True(Get<UIButton>("spin").isEnabled);
        // Back closes the window and stays on the slots screen.
        Run("back", "wait 1");
        Assert.Null(Window());
        Assert.Equal(EScreen.slots, Screen());
    }

    [Fact]
    public void Wins_praise_or_open_the_big_or_mega_win_window_by_their_size()
    {
        Slots();
        Run("click lines_max");
        Fresh.Rig("cherry", "cherry", "cherry", "lemon");
        Run("click spin", "wait 5");
        // A small win shows a feedback text made from a clip name, with underscores turned to
        // spaces and uppercased, and opens no window.
        Assert.Contains(UISlotController.instance.feedbackLabel.text, UISlotController.feedbackClipNames.Select(n => n.Replace('_', ' ').ToUpper()));
        Assert.Null(Window());

        // An orange rig leads to the big win window, and blue sevens below to the mega win window.
        Fresh.Rig("orange");
        Run("click spin", "wait 5");
        Assert.Equal("wnd_big_win", Window());
        Assert.Contains("Big_Win", AudioSource.playedClips);
        Run("click ok", "wait 1");
        Fresh.Rig("seven_blue");
        Run("click spin", "wait 5");
        Assert.Equal("wnd_mega_win", Window());
        Assert.Contains("Mega_Win", AudioSource.playedClips);
    }

    [Fact]
    public void Reaching_level_3_resets_the_bet_and_lines_and_opens_game_2_once_downloaded()
    {
        Slots();
        P.set_level(2);
        // Experience sits 0.01 below level 2's threshold, so one spin's stake levels up to 3.
        P.set_experience(GameData.experience_for_levelup(2) - 0.01f);
        Fresh.Rig("plum", "lemon");
        Run("click spin", "wait 5");
        Assert.Equal(3, P.get_level());
        Assert.Equal(GameData.max_bet(3), P.get_last_bet());
        // The level up resets bet and lines to the new level's maximums.
        Assert.Equal(GameData.max_lines(3), P.get_last_bet_lines());
        Assert.Equal("wnd_level_up", Window());

        Run("click ok", "wait 1");
        // Once level up closes, the next window names game 2.
        Assert.Equal("wnd_open_new_game", Window());
        Assert.Equal("GAME 2", Text("message"));
        // Open game downloads game 2 and reaches its slots within 12 s.
        Run("click open_game", "wait 12");
        Assert.True(World.GetBool("finish_download_2"));
        Assert.Equal(EScreen.slots, Screen());
        Assert.Equal("2", UISlotController.instance.config);
    }

    [Fact]
    public void Three_scatters_grant_free_spins_that_are_not_charged_and_lock_the_bet()
    {
        Slots();
        Fresh.Rig("scatter");
        Run("click spin", "wait 5");
        Assert.Equal("wnd_free_spin_animation", Window());
        Assert.Equal(GameData.free_spins_count.ToString(), Text("free_spins_won"));
        Run("click ok", "wait 1");
        Assert.Equal(GameData.free_spins_count, P.get_free_spins_count());
        // While free spins remain, the sound manager's pitch is raised to 1.15.
        Assert.Equal(1.15f, Commands.Find("SoundManager").GetComponent<AudioSource>().pitch);

        Fresh.Rig("plum", "lemon");
        float coins = P.get_monets();
        Run("click spin", "wait 5");
        // A free spin leaves coins unchanged and counts down by one, shown in both labels.
        Assert.Equal(coins, P.get_monets());
        Assert.Equal(GameData.free_spins_count - 1, P.get_free_spins_count());
        Assert.Equal("free:" + (GameData.free_spins_count - 1), Text("spin_count"));
        Assert.Equal("FREE SPINS x" + (GameData.free_spins_count - 1), Text("free_spins_label"));
        // Bet plus stays disabled while free spins remain.
        Assert.False(Get<Collider>("bet_plus").enabled);
    }

    [Fact]
    public void Bonus_marks_spin_the_later_reels_longer_and_open_the_card_game_that_pays_a_multiple_of_the_stake()
    {
        Slots();
        float stake = P.get_last_bet() * P.get_last_bet_lines();
        Fresh.Rig("plum", "bonus", "bonus", "plum");
        // This seed draws the card game of the two.
        UnityEngine.Random.InitState(0);
        Run("click spin", "wait 5");
        // The bonus rotation clip plays as the later reels spin on.
        Assert.Contains("bonus_rotation", AudioSource.playedClips);
        Assert.Equal("wnd_bonus_game", Window());

        // The other cards are locked while the picked one reveals; the prize is paid after.
        float coins = P.get_monets();
        // Picking card 2 locks the others and pays nothing yet.
        Run("click card_2");
        Assert.False(Get<Collider>("card_1").enabled);
        Assert.Equal(coins, P.get_monets());
        Run("wait 1");
        float prize = P.get_monets() - coins;
        // Prize over stake, rounded, must be 2, 5 or 10; e.g. a stake of 5 with a prize of 25
        // gives 5.
        Assert.Contains((int)Math.Round(prize / stake), new[] { 2, 5, 10 });
        Assert.Equal(prize.ToString("0.##"), Text("card_2_prize"));
        Assert.True(Get<Collider>("card_1").enabled);
        Run("wait 2");
        Assert.Null(Window());
    }

    [Fact]
    public void A_failed_spin_upload_returns_to_login_which_still_signed_in_loads_again()
    {
        Slots();
        string db = Path.Combine(Application.persistentDataPath, "database.json");
        string saved = File.ReadAllText(db);
        File.Delete(db);
        // A directory under the file's name makes writes to database.json fail, so the spin's
        // uploads fault.
        Directory.CreateDirectory(db);
        Run("click spin", "wait 1");
        // Every upload task of the spin has faulted.
        Assert.True(P.currentTasks.All(t => t.IsFaulted));
        Assert.False(UISlotController.instance.isUploadSucceed);
        Assert.Equal("wnd_error", Window());
        Directory.Delete(db);
        // The saved file is put back before OK, so the reload that follows succeeds.
        File.WriteAllText(db, saved);

        Run("click ok", "wait 0.1");
        Assert.Equal(EScreen.login, Screen());
        // OK goes to login with the guest button disabled, as the still signed-in user loads
        // again.
        Assert.False(Get<UIButton>("guest").isEnabled);
        Run("wait 12");
        Assert.Equal(EScreen.lobby, Screen());
    }

    [Fact]
    public void Back_goes_from_the_slots_to_the_lobby_and_from_the_lobby_asks_to_exit()
    {
        Slots();
        Run("back", "wait 1");
        Assert.Equal(EScreen.lobby, Screen());
        Run("back", "wait 1");
        // Back from the lobby stays there and logs the exit dialog.
        Assert.Equal(EScreen.lobby, Screen());
        Assert.Contains("[android] exit dialog", log.ToString());
    }

    /// <summary>
    /// SpinCounter's private count: spinAmount is read once per process (spin_ad, else 20).
    /// </summary>
    static int Counter(string field)
    {
        // GetField returns null for an unknown name, so a misspelled field makes this line throw.
        return (int)typeof(SpinCounter).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    }

    [Fact]
    public void An_interstitial_shows_every_spin_ad_spins_unless_ads_are_disabled()
    {
        Slots();
        Fresh.Rig("plum", "lemon");
        // Splitting gives one more piece than the marker's occurrences, so the absolute count is
        // off by one but differences between readings are exact.
        Func<int> ads = () => log.ToString().Split("[ads] static interstitial").Length;
        int shown = ads();
        // Spins just the count left before spinAmount, checking before each spin that no
        // interstitial has shown yet; e.g. amount 20 and number 3 give 17 spins.
        for (int left = Counter("spinAmount") - Counter("spinNumber"); left > 0; left--)
        {
            Assert.Equal(shown, ads());
            Run("click spin", "wait 4");
        }
        // Exactly one interstitial once the count is reached.
        Assert.Equal(shown + 1, ads());

        World.SetBool("disable ads", true);
        for (int i = Counter("spinAmount"); i > 0; i--)
        {
            Run("click spin", "wait 4");
        }
        Assert.Equal(0, Counter("spinNumber"));
        // With ads disabled, a full round still wraps spinNumber to 0 but shows nothing.
        Assert.Equal(shown + 1, ads());
    }

    [Fact]
    public void The_QA_panel_buttons_do_what_they_say()
    {
        Slots();
        foreach (string win in new[] { "big_win", "mega_win", "rate_us" })
        {
            Run("click qa_" + win, "wait 1");
            // Each QA window button opens its window; OK closes it.
            Assert.Equal("wnd_" + win, Window());
            Run("click ok", "wait 1");
        }
        Run("click qa_feedback", "wait 0.5");
        Assert.Equal("BRAVO", Text("feedback"));
        // This seed draws the wheel, which pays straight to the player when no ready bonus opened it.
        UnityEngine.Random.InitState(0);
        Run("click qa_bonus_game", "wait 1");
        Assert.Equal("wnd_wheel_fortune", Window());
        float coins = P.get_monets();
        Run("click wheel_spin", "wait 7");
        Assert.Null(Window());
        // A new Window_Wheel_Fortune is built only to read its prize list; the payout must be one
        // of those prizes.
        Assert.Contains(P.get_monets() - coins, new Window_Wheel_Fortune().prizes);

        Run("click qa_level_up", "wait 0.1");
        // The QA level up sets experience to level 1's threshold.
        Assert.Equal(GameData.experience_for_levelup(1), P.get_experience());
        Run("click qa_all_boosters", "click qa_special_bonus", "wait 7");
        // All boosters then special bonus end back in the lobby with the game-over clip.
        Assert.Equal(EScreen.lobby, Screen());
        Assert.Contains("sfx_alchemy_game_over", AudioSource.playedClips);
        Run("click qa_wheel", "wait 1");
        Assert.Equal("wnd_wheel_fortune", Window());
    }

    [Fact]
    public void The_lobby_art_loads_from_Resources_else_a_bundle_and_web_images_from_their_server()
    {
        Guest();
        // The placeholder src/Resources/lobby_background.png is 128 x 72.
        Texture background = Get<UITexture>("lobby_background").mainTexture;
        Assert.Equal(new[] { 128, 72 }, new[] { background.width, background.height });
        UISprite glow = Get<UISprite>("lobby_glow");
        // The glow sprite resolves from GameAtlas by name.
        Assert.Equal("GameAtlas", glow.atlas.name);
        Assert.Equal("shine", glow.spriteName);

        // Not in Resources: the bundle is fetched, fails, and the texture stays empty.
        GameObject sale = new GameObject("sale");
        sale.SetActive(false);
        UITexture missing = sale.AddComponent<UITexture>();
        sale.AddComponent<UITextureDownloader>().texture_name = "sale";
        // The name is set while the object is inactive; activation then brings a helper object
        // named after the texture.
        sale.SetActive(true);
        Assert.NotNull(Commands.Find("saleRes Downloader"));
        Run("wait 0.2");
        // After 0.2 s the helper is gone, the bundle error is logged and the texture stays null.
        Assert.Null(Commands.Find("saleRes Downloader"));
        Assert.Contains("Error load bundle - ", log.ToString());
        Assert.Null(missing.mainTexture);
        // Each request is answered once, after its bundle failed; an atlas left while it loads unloads.
        int answers = 0;
        ResourcesDownloader.Download("sale", EResourceType.texture, (sender, e) => answers++);
        GameObject badge = new GameObject("badge");
        badge.SetActive(false);
        badge.AddComponent<UIAtlas>().spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
        badge.AddComponent<UIAtlasDownloader>().atlas_name = "badge";
        badge.SetActive(true);
        // The atlas object is destroyed while its bundle loads; the log check below shows no null
        // reference followed.
        UnityEngine.Object.DestroyImmediate(badge);
        Assert.Equal(0, answers);
        Run("wait 0.2");
        // No answer before frames run, and exactly one after.
        Assert.Equal(1, answers);
        Assert.DoesNotContain("NullReferenceException", log.ToString());

        object image = null;
        // Web images use their own downloader; the callback's sender is the loaded texture.
        WebTextureDownloader.Download("http://" + PromoServer.Host + "/gem_rush.png", (sender, e) => image = sender);
        Run("wait 0.2");
        Assert.Equal(256, ((Texture2D)image).width);
    }
}
