/*
 * Builds the scene graph the game runs on. Boot points persistence at the data folder, marks the
 * network reachable and registers the servers and every prefab builder with Resources. It then
 * loads GameAtlas and creates one root object per long-lived component before loading the login
 * screen. Each registered builder runs when the game loads its path and assembles a fresh inactive
 * tree from small helpers (Root, Child, Label, Button, Sprite, Slider). Those helpers share
 * World.GameAtlas, which Sprite assigns to every sprite, so Boot must set it before any builder
 * runs. Windows.cs reaches the same helpers through a static import.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// The engine's part: what Unity's scene and prefabs hold. Boot sets the data folder and network,
/// registers the stand-in servers and a builder for every prefab path the game loads, creates the
/// kept objects and loads the login screen. Each builder makes its root inactive, adds the first
/// commit's components with the fields their code uses and wires each button to its handler.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The MarksAtlas sprite names. At four cells a row, these twelve fill three rows; the last,
    /// index 11, lands at x 3*128 = 384, y 2*128 = 256.
    /// </summary>
    static readonly string[] Marks = { "cherry", "lemon", "orange", "plum", "bell", "bar_single", "bar_double", "seven_red", "seven_blue", "wild", "scatter", "bonus" };

    public static void Boot(string dataPath)
    {
        // With no argument and no SLOTS_DATA, Main passes null, and the folder becomes ./data
        // under the current directory.
        Application.persistentDataPath = dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "data");
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StorageServer.Register();
        PromoServer.Register();
        // The prefab builders must be registered before the next line, because Atlas loads
        // "Atlases/GameAtlas" through Resources.
        Register();
        // Must come before any screen loads: Sprite gives each new sprite this atlas, so a builder
        // run earlier would get an atlas that is not yet set.
        World.GameAtlas = Atlas("GameAtlas");
        World.GameFont = new Font("GameFont");
        World.androidDialog = Kept<AndroidDialog>();
        Kept<World>();
        Kept<ScreenManager>();
        Kept<WindowManager>();
        Kept<SoundManager>();
        Kept<TimerManager>();
        // Of the components created here, only ResourcesManager has a method called at boot.
        Kept<ResourcesManager>().StartLoad();
        Kept<AssetsDownloader>();
        Kept<Transition>();
        // Pointer's Update is what delivers the touch Commands.Send queues, so it has to exist
        // before the first command.
        Kept<Pointer>();
        ScreenManager.load_screen(EScreen.login);
        // One frame runs before Main reads the first command line.
        EngineLoop.Tick(Commands.Frame);
    }

    /// <summary>
    /// The object is at the scene root, active, and named after the component type (for example
    /// "WindowManager"), so Show walks it and Find can reach it by that name.
    /// </summary>
    static T Kept<T>() where T : Component
    {
        return new GameObject(typeof(T).Name).AddComponent<T>();
    }

    static void Register()
    {
        // Screens are registered as methods, so each load builds a new tree.
        Resources.RegisterPrefab("Screens/login", Login);
        Resources.RegisterPrefab("Screens/lobby", Lobby);
        Resources.RegisterPrefab("Screens/slots", Slots);
        // Seven sprites: four on row 0 and three on row 1 (for example "download" is index 6, at x
        // 256, y 128).
        Resources.RegisterPrefab("Atlases/GameAtlas", () => AtlasPrefab("GameAtlas", "shine", "Ellipse light on", "Ellipse light off", "wheel panel glow", "wheel panel off", "download", "stop download"));
        Resources.RegisterPrefab("Atlases/MarksAtlas", () => AtlasPrefab("MarksAtlas", Marks));
        // Registers AnimBonusAtlas, AnimScatterAtlas and AnimWildAtlas.
        foreach (string mark in new[] { "bonus", "scatter", "wild" })
        {
            // For "scatter": "Anim" + "S" + "catter" + "Atlas" gives AnimScatterAtlas.
            string name = "Anim" + char.ToUpper(mark[0]) + mark.Substring(1) + "Atlas";
            // The sprites are the mark and then mark_1 to mark_4, for example scatter, scatter_1 …
            // scatter_4. The fifth cell wraps to x 0, y 128. mark and name are fresh in each pass,
            // so each lambda keeps its own pair.
            Resources.RegisterPrefab("Atlases/" + name, () => AtlasPrefab(name, new[] { mark }.Concat(Enumerable.Range(1, 4).Select(i => mark + "_" + i)).ToArray()));
        }
        foreach (EGameWindow type in Enum.GetValues<EGameWindow>())
        {
            // No builder is registered for wnd_invalid and wnd_settings. Each other type gets
            // "Windows/<type>", built by Windows.Build with the type that this pass captured.
            if (type != EGameWindow.wnd_invalid && type != EGameWindow.wnd_settings)
            {
                Resources.RegisterPrefab("Windows/" + type, () => Windows.Build(type));
            }
        }
    }

    // ---- helpers: a scene is objects, components and fields ----

    internal static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // The root starts inactive, so the builder can set every field before the tree is switched
        // on.
        go.SetActive(false);
        return go;
    }

    internal static GameObject Child(GameObject parent, string name, bool active = true)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        // A child left active still is not activeInHierarchy while the root is off. Passing false
        // keeps it hidden even after the root is activated, as with coins_particles or auto_panel.
        go.SetActive(active);
        return go;
    }

    internal static UILabel Label(GameObject parent, string name, string text = "")
    {
        UILabel label = Child(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    internal static UIButton Button(GameObject parent, string name, Action onClick)
    {
        GameObject go = Child(parent, name);
        // The collider makes Commands.Enabled, and Show's button list, treat the object as a
        // button. The UISprite is the one Locked later hands to UISpinButtonLocker.
        go.AddComponent<BoxCollider>();
        go.AddComponent<UISprite>();
        UIButton button = go.AddComponent<UIButton>();
        // The handler is wrapped in a lambda, so any Action can go on the button's onClick list.
        EventDelegate.Add(button.onClick, () => onClick());
        return button;
    }

    internal static UISprite Sprite(GameObject parent, string name, string sprite = "")
    {
        UISprite s = Child(parent, name).AddComponent<UISprite>();
        // Every sprite built here shares World.GameAtlas, so names such as "wheel panel off" must
        // be in it.
        s.atlas = World.GameAtlas;
        s.spriteName = sprite;
        return s;
    }

    internal static UISlider Slider(GameObject parent, string name)
    {
        GameObject go = Child(parent, name);
        UISlider slider = go.AddComponent<UISlider>();
        // The fill is a child named "<name>_fill", for example loading_bar_fill.
        slider.foregroundWidget = Child(go, name + "_fill").AddComponent<UISprite>();
        return slider;
    }

    static UITexture Texture(GameObject parent, string name)
    {
        UITexture t = Child(parent, name).AddComponent<UITexture>();
        // The texture is a real Texture2D. CardDeckInterface.Start casts each card's mainTexture
        // to Texture2D and passes it to PromoItem.Init.
        t.mainTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        return t;
    }

    static TextMeshPro Tmp(GameObject parent, string name, string text, bool active = true)
    {
        // The active flag lets a builder create hidden text; the slot feedback starts off this
        // way.
        TextMeshPro tmp = Child(parent, name, active).AddComponent<TextMeshPro>();
        tmp.text = text;
        return tmp;
    }

    /// <summary>
    /// The button is locked while the reels spin (and in auto or free spins when asked).
    /// </summary>
    static UIButton Locked(UIButton button, bool onAuto, bool onFree)
    {
        UISpinButtonLocker locker = button.gameObject.AddComponent<UISpinButtonLocker>();
        // This sprite is the UISprite that Button added to the same object.
        locker.buttonSprite = button.GetComponent<UISprite>();
        locker.lock_on_auto_spins = onAuto;
        locker.lock_on_free_spins = onFree;
        return button;
    }

    static UIAtlas Atlas(string name)
    {
        // Through "as", the result is null when what loads is not a UIAtlas.
        return Resources.Load("Atlases/" + name, typeof(UIAtlas)) as UIAtlas;
    }

    /// <summary>
    /// An atlas: 128-pixel cells, four a row, on a blank texture (the game swaps in the downloaded one).
    /// </summary>
    static GameObject AtlasPrefab(string name, params string[] sprites)
    {
        GameObject go = Root(name);
        UIAtlas atlas = go.AddComponent<UIAtlas>();
        atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
        atlas.spriteMaterial.mainTexture = new Texture2D(512, 512, TextureFormat.ARGB32, false);
        // Cell position comes from the list index: index 5 gives x 5 % 4 * 128 = 128 and y 5 / 4 *
        // 128 = 128. Four columns of 128 span the 512-pixel texture.
        atlas.spriteList = sprites.Select((s, i) => new UISpriteData { name = s, x = i % 4 * 128, y = i / 4 * 128, width = 128, height = 128 }).ToList();
        return go;
    }

    static void QA(GameObject parent, bool slots)
    {
        QAPanel qa = Child(parent, "qa").AddComponent<QAPanel>();
        // Four buttons exist only on the slots screen. The five below are on both screens.
        if (slots)
        {
            Button(qa.gameObject, "qa_big_win", qa.big_win);
            Button(qa.gameObject, "qa_mega_win", qa.mega_win);
            Button(qa.gameObject, "qa_feedback", qa.feedback);
            Button(qa.gameObject, "qa_bonus_game", qa.bonus_game);
        }
        Button(qa.gameObject, "qa_level_up", qa.level_up);
        Button(qa.gameObject, "qa_rate_us", qa.rate_us);
        Button(qa.gameObject, "qa_wheel", qa.wheel);
        Button(qa.gameObject, "qa_special_bonus", qa.special_bonus);
        Button(qa.gameObject, "qa_all_boosters", qa.all_boosters);
    }

    // ---- screens ----

    static GameObject Login()
    {
        GameObject root = Root("login");
        ScreenLogin screen = root.AddComponent<ScreenLogin>();
        // The screen keeps the button's GameObject, not the UIButton.
        screen.facebookButton = Button(root, "facebook", screen.OnFacebookLogin).gameObject;
        // The "later" button signs in as a guest; its label is the status line.
        screen.laterButton = Button(root, "guest", screen.OnGuestLogin);
        // The text uses NGUI's underline markup.
        screen.statusLabel = Label(screen.laterButton.gameObject, "status", "[u]LATER[/u]");
        screen.loadingBar = Slider(root, "loading_bar").gameObject;
        // The loading bar's own flag is off, so it stays hidden after the root activates until the
        // screen shows it.
        screen.loadingBar.SetActive(false);
        return root;
    }

    static GameObject Lobby()
    {
        GameObject root = Root("lobby");
        ScreenLobby screen = root.AddComponent<ScreenLobby>();
        // The play button is not stored on the screen; only its handler is wired.
        Button(root, "play", screen.on_button_play);
        screen.VideoButton = Button(root, "video", screen.on_button_video);

        // Art loaded by name: the background texture from Resources, the
        // glow from the cached atlas.
        GameObject background = Child(root, "lobby_background");
        background.AddComponent<UITexture>();
        UITextureDownloader backgroundArt = background.AddComponent<UITextureDownloader>();
        backgroundArt.texture_name = "lobby_background";
        backgroundArt.use_transition = true;
        GameObject glow = Child(root, "lobby_glow");
        glow.AddComponent<UISprite>();
        UICachedAtlasDownloader glowArt = glow.AddComponent<UICachedAtlasDownloader>();
        glowArt.atlas_name = "GameAtlas";
        glowArt.sprite_name = "shine";

        // The timed bonus: the button itself takes NGUI's OnClick.
        GameObject panel = Child(root, "bonus_panel");
        panel.AddComponent<UIPanel>();
        // The collider starts off, so CoveredBy leaves the lobby reachable. Once enabled, every
        // object under the lobby root except the panel itself is reported as covered by
        // bonus_panel.
        panel.AddComponent<BoxCollider>().enabled = false;
        // bonus is a sibling of bonus_panel, not its child, so it is still under the lobby root
        // and is covered like the rest while the panel's collider is on.
        GameObject bonusGo = Child(root, "bonus");
        bonusGo.AddComponent<BoxCollider>();
        UIButton bonusButton = bonusGo.AddComponent<UIButton>();
        GameObject timer = Child(bonusGo, "bonus_timer");
        TimerView timerView = timer.AddComponent<TimerView>();
        // The timer's label sits on the same object as TimerView.
        timerView.labelTimer = timer.AddComponent<UILabel>();
        BonusByTimerButton bonus = bonusGo.AddComponent<BonusByTimerButton>();
        bonus.bonusButton = bonusButton;
        bonus.timerView = timerView;
        bonus.bonusLabel = Label(bonusGo, "bonus_label", "SPECIAL BONUS");
        bonus.coinsParticles = Child(bonusGo, "coins_particles", false);
        // This is the UIPanel added above.
        bonus.BonusPanel = panel.GetComponent<UIPanel>();
        // The lamps have empty sprite names, and Show prints a sprite only once it has a name. So
        // the lamps stay out of the listing until they are lit.
        bonus.lights = new[] { Sprite(bonusGo, "lamp1"), Sprite(bonusGo, "lamp2"), Sprite(bonusGo, "lamp3") };
        bonus.lightWheelReady = Sprite(bonusGo, "wheel_lamp", "wheel panel off");

        PromoController promo = Child(root, "promo").AddComponent<PromoController>();
        // The button sends OpenPromo to the promo object, where PromoController sits.
        promo.button_promo = Button(promo.gameObject, "promo_button", () => promo.SendMessage("OpenPromo")).gameObject;

        // The game cards: the deck numbers its children 1..3 (game n unlocks at level (n-1)*3).
        GameObject info = Child(root, "info_bar");
        // Off to the left; PromoItem slides it to (-40, -191) and back.
        info.transform.localPosition = new Vector3(-600, -191);
        Label(info, "info_text", "REACH THE LEVEL TO UNLOCK THIS GAME");
        GameObject deck = Child(root, "deck");
        deck.AddComponent<PieCardDeck>();
        // The cards must be the deck's only children, in this order. CardDeckInterface.Start
        // numbers each PromoItem by the count so far, so game1 gets 1 and game3 gets 3.
        for (int n = 1; n <= 3; n++)
        {
            GameObject card = Child(deck, "game" + n);
            // The card has a collider and a UIButton but no sprite, so it takes clicks like any
            // button.
            card.AddComponent<BoxCollider>();
            UIButton cardButton = card.AddComponent<UIButton>();
            PromoItem item = card.AddComponent<PromoItem>();
            EventDelegate.Add(cardButton.onClick, item.on_download_clik);
            item.texture = Texture(card, "game" + n + "_art");
            item.textureRef = Texture(card, "game" + n + "_reflection");
            item.lockSprite = Sprite(card, "lock" + n).gameObject;
            // The lock is off, which also hides its level label below.
            item.lockSprite.SetActive(false);
            item.numLabel = Label(item.lockSprite, "lock" + n + "_level");
            UIButton download = Button(card, "download" + n, item.stopDownload);
            // Disabled, so a click on it prints "is disabled" and Show lists it under buttons off
            // until the card enables it.
            download.isEnabled = false;
            item.downloadSprite = download.gameObject;
            item.progressBar = Slider(card, "progress" + n);
            item.progressBar.gameObject.SetActive(false);
            // All three cards share the one info bar.
            item.infoBar = info;
        }
        // The lobby gets only the five QA buttons common to both screens.
        QA(root, false);
        return root;
    }

    static GameObject Slots()
    {
        GameObject root = Root("slots");
        ScreenSlots screen = root.AddComponent<ScreenSlots>();
        screen.game_panels = new[] { Texture(root, "game_panel") };
        screen.game_panel_1 = Texture(root, "game_panel_1");
        screen.game_panel_2 = Texture(root, "game_panel_2");
        screen.game_poles = new[] { Texture(root, "pole_back_left"), Texture(root, "pole_back_right") };
        screen.game_poles_fg = new[] { Texture(root, "pole_left"), Texture(root, "pole_right") };

        // The reels: the panel's clip region is the view the reels are laid out in.
        GameObject reels = Child(root, "reels");
        // In NGUI's clip region, x and y are the centre and z and w the size: a 1024 by 510 view
        // centred on the panel.
        reels.AddComponent<UIPanel>().baseClipRegion = new Vector4(0, 0, 1024, 510);
        UISlotController slot = reels.AddComponent<UISlotController>();
        slot.InterfaceAtlas = World.GameAtlas;
        // Each of these atlases loads through a builder registered in Register.
        slot.marksAtlas = Atlas("MarksAtlas");
        slot.bonusAtlas = Atlas("AnimBonusAtlas");
        slot.scatAtlas = Atlas("AnimScatterAtlas");
        slot.wildAtlas = Atlas("AnimWildAtlas");
        UILinesManager lines = Child(root, "paylines").AddComponent<UILinesManager>();
        lines.winLines = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        slot.m_lines_manager = lines;
        // The praise: its first child fades with it, and that child's child on the way in.
        slot.feedbackLabel = Tmp(root, "feedback", string.Empty, false);
        slot.feedbackUILabel = Label(slot.feedbackLabel.gameObject, "feedback_text");
        Sprite(slot.feedbackUILabel.gameObject, "feedback_glow");
        // The win label is shared: WinDoubleManager gets it below.
        UILabel win = Label(root, "win", "0");

        // Spin: a click is Spin/Stop; a hold (press, then release) is SpinButtonManager's auto spin.
        GameObject spinGo = Child(root, "spin");
        GameObject hint = Child(spinGo, "spin_hint");
        hint.AddComponent<UISprite>();
        spinGo.AddComponent<BoxCollider>();
        UISpinButton spin = spinGo.AddComponent<UISpinButton>();
        spin.button = spinGo.AddComponent<UIButton>();
        // A click calls Spin directly through the UIButton's onClick.
        EventDelegate.Add(spin.button.onClick, spin.Spin);
        spin.labelSpin = Tmp(spinGo, "spin_label", "SPIN\n<size=200>Hold For Auto SPIN</size>");
        spin.tp = hint.AddComponent<TweenPosition>();
        spin.ts = hint.AddComponent<TweenScale>();
        // Both tweens start off, so the hint holds still until something enables them.
        spin.tp.enabled = spin.ts.enabled = false;
        SpinButtonManager hold = spinGo.AddComponent<SpinButtonManager>();
        // The hold must last one second to count as a press for auto spin.
        hold.pressedTime = 1f;
        hold.labelSpin = Label(spinGo, "spin_count", "SPIN");
        hold.labelAuto = Label(spinGo, "auto_label", "AUTO");
        // At alpha 0, Show skips this label; it appears only once its alpha is raised.
        hold.labelAuto.alpha = 0;

        BetCountManager bet = Child(root, "bet").AddComponent<BetCountManager>();
        bet.labelBet = Label(bet.gameObject, "bet_label");
        bet.labelBetTotal = Label(bet.gameObject, "total_bet_label");
        // The bet buttons and the lines buttons below are locked in both auto and free spins.
        Locked(Button(bet.gameObject, "bet_plus", bet.on_button_bet), true, true);
        Locked(Button(bet.gameObject, "bet_minus", bet.on_button_bet_minus), true, true);
        Locked(Button(bet.gameObject, "bet_max", bet.on_button_bet_max), true, true);
        Locked(Button(bet.gameObject, "bet_min", bet.on_button_bet_min), true, true);

        LinesCountManager count = Child(root, "lines").AddComponent<LinesCountManager>();
        count.labelLinesCount = Label(count.gameObject, "lines_label");
        Locked(Button(count.gameObject, "lines_plus", count.on_button_lines), true, true);
        Locked(Button(count.gameObject, "lines_minus", count.on_button_lines_minus), true, true);
        Locked(Button(count.gameObject, "lines_max", count.on_button_lines_max), true, true);
        Locked(Button(count.gameObject, "lines_min", count.on_button_lines_min), true, true);

        // The auto-spin panel: its manager's collider catches a click outside to close it.
        GameObject autoGo = Child(root, "auto_close");
        // The collider starts off, so Commands reports auto_close as disabled and Show lists it
        // under buttons off.
        autoGo.AddComponent<BoxCollider>().enabled = false;
        UIButton close = autoGo.AddComponent<UIButton>();
        AutoSpinPanelManager auto = autoGo.AddComponent<AutoSpinPanelManager>();
        EventDelegate.Add(close.onClick, auto.ClosePanel);
        // The panel starts off. Find only returns objects that are active in the hierarchy, so the
        // five spin-count buttons cannot be reached until it opens.
        GameObject autoPanel = Child(autoGo, "auto_panel", false);
        autoPanel.AddComponent<UIPanel>();
        auto.panel = autoPanel.transform;
        Button(autoPanel, "auto_25", auto.on_button_25_spins);
        Button(autoPanel, "auto_50", auto.on_button_50_spins);
        Button(autoPanel, "auto_100", auto.on_button_100_spins);
        Button(autoPanel, "auto_200", auto.on_button_200_spins);
        Button(autoPanel, "auto_until_stop", auto.on_button_until_you_stop);
        Locked(Button(root, "auto", auto.OpenPanel), true, true);

        // Double or nothing: the object is clicked; child 0 its label, child 1 its particles.
        GameObject doubleGo = Child(root, "double");
        doubleGo.AddComponent<BoxCollider>();
        // The order of these two calls fixes the label as child 0 and the particles as child 1.
        Label(doubleGo, "double_label", "DOUBLE");
        Child(doubleGo, "double_particles").AddComponent<ParticleSystem>();
        // The object has a collider but no UIButton, so a click's OnClick goes straight to its
        // components.
        doubleGo.AddComponent<WinDoubleManager>().labels_win_coins = new[] { win };

        UIFreeSpinManager free = Child(root, "free_spins").AddComponent<UIFreeSpinManager>();
        // The panel to show is the manager's own object.
        free.panelFreeSpin = free.transform;
        free.labelFreeSpins = Label(free.gameObject, "free_spins_label");
        Child(root, "extra_animation").AddComponent<UIExtraAnimation>().slotController = slot;

        // Leaving for the lobby is locked in auto spins but not in free spins.
        Locked(Button(root, "to_lobby", screen.on_button_lobby), true, false);
        QA(root, true);
        return root;
    }
}
