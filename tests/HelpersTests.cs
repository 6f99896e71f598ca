using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's UI helpers through their first-commit callers: a reel's spin and stop (TweenValue),
/// a window's show and hide (SlotTweenScale), the lobby deck (CardDeckInterface), an any-seven line
/// and the double-or-nothing gamble.
/// </summary>
public class HelpersTests
{
    public HelpersTests()
    {
        Fresh.Start("helpers-tests");
        SlotConfig.OnSlotConfig -= NoListener;
        SlotConfig.OnSlotConfig += NoListener;
    }

    // SlotConfig raises OnSlotConfig unchecked; in the game LinesCountManager listens.
    static void NoListener()
    {
    }

    /// <summary>
    /// The slot's reel panel; with setUp false its OnStart (the slot's own model) is left out.
    /// </summary>
    static UISlotController Controller(bool setUp)
    {
        GameObject go = new GameObject("reels");
        UIPanel panel = go.AddComponent<UIPanel>();
        panel.baseClipRegion = new Vector4(0, 0, 1024, 510);
        UISlotController slot = go.AddComponent<UISlotController>();
        slot.m_lines_manager = new GameObject("paylines").AddComponent<UILinesManager>();
        if (!setUp)
            panel.onGeometryUpdated = null;
        EngineLoop.Tick(0.05f);
        return slot;
    }

    static MarkInfo Mark(SlotModel model, string name)
    {
        return model.marks_info.Values.First(m => m.spriteName == name);
    }

    [Fact]
    public void Reels_spin_and_stop_on_their_result_marks_then_report_the_stop()
    {
        UISlotController slot = Controller(false);
        SlotModel model = new SlotModel("1");
        model.GenerateBarabans(slot);
        List<int> stopped = new List<int>();
        UIBaraban.EventBaraban on_stop = reel => stopped.Add(reel.id);
        UIBaraban.OnBarababanStop += on_stop;
        List<string>[] results = new List<string>[slot.barabans.Length];
        try
        {
            // As SlotModel.Spin: a strip whose last three marks are the result, reels 0.2 s apart.
            foreach (UIBaraban reel in slot.barabans)
            {
                List<MarkInfo> strip = model.GenerateSpriteList(reel.id, 32);
                results[reel.id] = strip.Skip(29).Select(m => m.spriteName).ToList();
                reel.InitMarkList(strip);
                reel.Spin(2f + reel.id * 0.2f, 0f);
            }
            EngineLoop.Run(1f);
            Assert.Empty(stopped);
            EngineLoop.Run(3f);

            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, stopped);
            foreach (UIBaraban reel in slot.barabans)
            {
                // In view top to bottom: the result's last mark first, one cell (170) apart.
                var cells = reel.GetComponentsInChildren<UIBarabanSprite>()
                    .Where(c => Math.Abs(c.transform.localPosition.y) < reel.visible_size.y / 2f)
                    .OrderByDescending(c => c.transform.localPosition.y).ToList();
                Assert.Equal(Enumerable.Reverse(results[reel.id]), cells.Select(c => c.spriteName));
                Assert.Equal(new[] { 170f, 0f, -170f }, cells.Select(c => (float)Math.Round(c.transform.localPosition.y, 2)));
                Assert.Null(reel.GetComponent<TweenValue>());
            }
        }
        finally
        {
            UIBaraban.OnBarababanStop -= on_stop;
        }
    }

    class TestWindow : WindowBase
    {
        public int shown, closed;

        public override void OnWindowShow()
        {
            base.OnWindowShow();
            shown++;
        }

        public override void OnWindowClose()
        {
            base.OnWindowClose();
            closed++;
        }
    }

    [Fact]
    public void A_window_scales_in_on_show_and_out_on_hide_then_is_destroyed()
    {
        GameObject go = new GameObject("wnd");
        go.SetActive(false);
        TestWindow wnd = go.AddComponent<TestWindow>();
        wnd.window = new GameObject("frame").transform;
        wnd.window.parent = go.transform;
        go.SetActive(true);
        Assert.Equal(0.01f, wnd.window.localScale.x);

        wnd.show();
        Assert.False(CardDeckInterface.isListenInput);
        EngineLoop.Tick(0.1f);
        Assert.InRange(wnd.window.localScale.x, 0.02f, 0.99f);
        Assert.Equal(0, wnd.shown);
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, wnd.window.localScale.x);
        Assert.Equal(1, wnd.shown);

        wnd.hide();
        EngineLoop.Run(0.5f);
        Assert.Equal(0f, wnd.window.localScale.x);
        Assert.Equal(1, wnd.closed);
        Assert.True(CardDeckInterface.isListenInput);
        Assert.True(go == null);
    }

    [Fact]
    public void The_deck_numbers_its_games_and_a_drag_turns_it_wrapping_round()
    {
        GameObject info = new GameObject("info_bar");
        GameObject deck = new GameObject("deck");
        deck.SetActive(false);
        deck.AddComponent<PieCardDeck>();
        List<PromoItem> items = new List<PromoItem>();
        for (int n = 1; n <= 3; n++)
        {
            GameObject card = new GameObject("game" + n);
            card.transform.parent = deck.transform;
            PromoItem item = card.AddComponent<PromoItem>();
            item.texture = card.AddComponent<UITexture>();
            item.texture.mainTexture = new Texture2D(4, 4, TextureFormat.ARGB32, false);
            item.textureRef = new GameObject("ref").AddComponent<UITexture>();
            item.numLabel = new GameObject("lock_level").AddComponent<UILabel>();
            item.downloadSprite = new GameObject("download");
            item.lockSprite = new GameObject("lock");
            item.lockSprite.SetActive(false);
            item.infoBar = info;
            items.Add(item);
        }
        int moves = 0;
        Action on_move = () => moves++;
        CardDeckInterface.OnMoveCards += on_move;
        try
        {
            deck.SetActive(true);
            EngineLoop.Run(1f);
            Assert.Equal(new[] { 1, 2, 3 }, items.Select(i => i.num));
            Assert.Same(items[0].texture.mainTexture, items[0].textureRef.mainTexture);
            Assert.Equal(new[] { false, true, true }, items.Select(i => i.lockSprite.activeSelf));
            Assert.Equal("6", items[2].numLabel.text);

            // The card in front (at the bottom of the circle) is the one at index.
            Func<int> front = () => items.FindIndex(i => i.transform.localPosition.y < -0.99f * 300f);
            Assert.Equal(0, front());

            // A window blocks the drag.
            CardDeckInterface.isListenInput = false;
            deck.SendMessage("OnDrag", new Vector2(80, 0));
            EngineLoop.Run(2f);
            Assert.Equal(0, front());
            Assert.Equal(0, moves);

            CardDeckInterface.isListenInput = true;
            deck.SendMessage("OnDrag", new Vector2(80, 0));
            EngineLoop.Run(2f);
            Assert.Equal(1, front());
            Assert.Equal(1, moves);

            // Past the first card the pie wraps to the last.
            deck.SendMessage("OnDrag", new Vector2(-60, 0));
            deck.SendMessage("OnDrag", new Vector2(-60, 0));
            EngineLoop.Run(2f);
            Assert.Equal(2, front());
            Assert.Equal(3, moves);
        }
        finally
        {
            CardDeckInterface.OnMoveCards -= on_move;
        }
    }

    [Fact]
    public void An_any_seven_line_pays_from_the_anyseven_table()
    {
        Controller(true);
        SlotModel model = new SlotModel("1");
        // Line 1 runs along the middle row: red seven, blue seven, red seven, then a plum.
        string[] middle = { "seven_red", "seven_blue", "seven_red", "plum", "cherry" };
        SpinResult result = new SpinResult(model, 2f, 1);
        for (int i = 0; i < 5; i++)
        {
            result.AddToResult((byte)i, new List<MarkInfo> { Mark(model, "lemon"), Mark(model, middle[i]), Mark(model, "lemon") });
        }

        // 1 x bet 2 x anyseven[2] (10); any-bar would pay 5 and the red seven's own ratio 40.
        Assert.Equal(20f, result.CalculateWonResult());
        Assert.Equal(2, result.GetWonLines().Single().line_deep);
    }

    [Fact]
    public void The_gamble_doubles_on_the_win_colour_and_takes_the_win_back_on_a_loss()
    {
        GameObject go = new GameObject("double");
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        UILabel label = new GameObject("double_label").AddComponent<UILabel>();
        label.transform.parent = go.transform;
        ParticleSystem ps = new GameObject("double_particles").AddComponent<ParticleSystem>();
        ps.transform.parent = go.transform;
        WinDoubleManager gamble = go.AddComponent<WinDoubleManager>();
        UILabel win = new GameObject("win").AddComponent<UILabel>();
        gamble.labels_win_coins = new[] { win };
        go.SetActive(true);
        EngineLoop.Tick(0.05f);
        Player p = World.player;

        bool won = false, lost = false;
        for (int seed = 0; !(won && lost); seed++)
        {
            UnityEngine.Random.InitState(seed);
            gamble.forse_reset();
            Assert.Equal(Color.clear, ps.startColor);
            p.set_monets(110);
            gamble.play(10);
            EngineLoop.Run(0.5f);
            Assert.Equal(Color.white, ps.startColor);
            Assert.Equal(new Vector3(0, 86), go.transform.localPosition);

            gamble.OnClick();
            bool win_colour = label.color == Color.white;
            EngineLoop.Run(1f);
            if (win_colour)
            {
                won = true;
                Assert.Equal(120f, p.get_monets());
                Assert.Equal("20", win.text);
            }
            else
            {
                lost = true;
                Assert.Equal(100f, p.get_monets());
                Assert.Equal("0", win.text);
                Assert.Equal(Vector3.zero, go.transform.localPosition);
            }
        }
    }
}
