using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's UI helpers through their first-commit callers: a window's show and hide
/// (SlotTweenScale), the lobby deck (CardDeckInterface) and the double-or-nothing gamble.
/// </summary>
public class HelpersTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this gives every test its own data folder and
    /// reset statics.
    /// </summary>
    public HelpersTests()
    {
        Fresh.Start("helpers-tests");
    }

    /// <summary>
    /// Counts the two callbacks while still calling the base versions, so WindowBase's own show and
    /// close work runs too.
    /// </summary>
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
    public void A_window_calls_OnWindowShow_when_shown_and_OnEndHide_when_hidden_then_is_destroyed()
    {
        GameObject go = new GameObject("wnd");
        go.SetActive(false);
        TestWindow wnd = go.AddComponent<TestWindow>();
        wnd.window = new GameObject("frame").transform;
        wnd.window.parent = go.transform;
        go.SetActive(true);

        // The show tween calls OnWindowShow when it ends; the deck takes no drags meanwhile.
        wnd.show();
        Assert.False(CardDeckInterface.isListenInput);
        // A tenth of a second is too soon for the show tween to have finished, so shown is still
        // 0; another half second takes it past its end.
        EngineLoop.Tick(0.1f);
        Assert.Equal(0, wnd.shown);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, wnd.shown);

        // The hide tween ends in OnEndHide: closed (OnWindowClose), input back, destroyed.
        wnd.hide();
        EngineLoop.Tick(0.1f);
        Assert.Equal(0, wnd.closed);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, wnd.closed);
        Assert.True(CardDeckInterface.isListenInput);
        // Object's == treats a destroyed object as null, so this holds once the window's
        // GameObject has been destroyed, even though the go reference is still set.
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
        // OnMoveCards is static and Fresh does not reset it, so the handler is removed in finally
        // to keep it out of later tests.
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
            // SendMessage reaches the deck's one-parameter OnDrag by name, passing the Vector2.
            deck.SendMessage("OnDrag", new Vector2(80, 0));
            EngineLoop.Run(2f);
            Assert.Equal(0, front());
            Assert.Equal(0, moves);

            CardDeckInterface.isListenInput = true;
            deck.SendMessage("OnDrag", new Vector2(80, 0));
            EngineLoop.Run(2f);
            // One drag of +80 brings the next card to the front and raises one move.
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
            // Random.InitState makes each round's colour repeatable for its seed; seeds are tried
            // in turn until both a win and a loss have been seen.
            UnityEngine.Random.InitState(seed);
            gamble.forse_reset();
            Assert.Equal(Color.clear, ps.startColor);
            // With 110 coins and a stake of 10, a win should leave 120 coins and show 20 won,
            // while a loss should leave 100 coins and show 0.
            p.set_monets(110);
            gamble.play(10);
            EngineLoop.Run(0.5f);
            Assert.Equal(Color.white, ps.startColor);
            Assert.Equal(new Vector3(0, 86), go.transform.localPosition);

            gamble.OnClick();
            // The label colour is read right after the click, before the round plays out, to tell
            // which outcome this seed gives.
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
