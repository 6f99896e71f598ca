/*
 * Builds each popup prefab by window type; Scene's "Windows/<type>" builders call it with the type
 * they captured. Every path ends in Finish, which points the window at the frame and adds the
 * shadow under the root. Plain and animation windows fall through to a shared "ok" that calls
 * hide. The card game, connection, error and wheel windows return early with their own buttons.
 * Commands.CoveredBy treats the root as the window, so objects anywhere under it, frame or shadow,
 * stay reachable while it is on top.
 */
using UnityEngine;
using static Scene;

/// <summary>
/// The popup prefabs ("Windows/&lt;type&gt;"): a root with the window's class, its shadow, and a
/// frame (WindowBase.window, scaled in and out) holding its labels and buttons.
/// </summary>
static class Windows
{
    internal static GameObject Build(EGameWindow type)
    {
        GameObject root = Root(type.ToString());
        GameObject frame = Child(root, "frame");
        WindowBase w;
        switch (type)
        {
            case EGameWindow.wnd_big_win:
            case EGameWindow.wnd_mega_win:
                // Window_Mega_Win is stored in a Window_Big_Win variable, so it derives from it
                // and shares these fields.
                Window_Big_Win win = type == EGameWindow.wnd_big_win ? root.AddComponent<Window_Big_Win>() : root.AddComponent<Window_Mega_Win>();
                Label(frame, "message", type == EGameWindow.wnd_big_win ? "BIG WIN" : "MEGA WIN");
                // The win image starts hidden.
                win.winImage = Child(frame, "win_image", false).AddComponent<SpriteRenderer>();
                // The downloaded win clip, as ScreenSlots names it.
                win.custom_sound_open = true;
                win.sound_name_open = type == EGameWindow.wnd_big_win ? "Big_Win" : "Mega_Win";
                w = win;
                break;
            case EGameWindow.wnd_bonus:
                Window_Bonus bonus = root.AddComponent<Window_Bonus>();
                bonus.labelText = Label(frame, "message");
                w = bonus;
                break;
            case EGameWindow.wnd_bonus_game:
                Window_GameCard cards = root.AddComponent<Window_GameCard>();
                // Index 0 to 2 holds the prize labels of cards 1 to 3.
                cards.labelCards = new[]
                {
                    Card(frame, 1, cards.on_button_card_1), Card(frame, 2, cards.on_button_card_2), Card(frame, 3, cards.on_button_card_3)
                };
                // No "ok" here: a card is the only way on.
                return Finish(root, frame, cards);
            case EGameWindow.wnd_connection_lost:
            case EGameWindow.wnd_no_internet:
            // Notification and no internet both show the no-internet text; only connection lost
            // has its own.
            case EGameWindow.wnd_notification:
                Window_Connection_Lost lost = root.AddComponent<Window_Connection_Lost>();
                Label(frame, "message", type == EGameWindow.wnd_connection_lost ? "CONNECTION LOST" : "NO INTERNET CONNECTION");
                Button(frame, "leave", lost.on_button_leave);
                Button(frame, "retry", lost.on_button_retry);
                Button(frame, "close", lost.on_button_close);
                // This window gets its own leave, retry and close buttons instead of "ok".
                return Finish(root, frame, lost);
            case EGameWindow.wnd_error:
                Window_Error error = root.AddComponent<Window_Error>();
                Label(frame, "message", "SOMETHING WENT WRONG");
                Button(frame, "ok", error.on_button_ok);
                // The error window's single "ok" calls on_button_ok, not hide.
                return Finish(root, frame, error);
            case EGameWindow.wnd_free_spin_animation:
                Window_Free_Spin_Animation free = root.AddComponent<Window_Free_Spin_Animation>();
                Label(frame, "message", "FREE SPINS");
                free.labelCount = Label(frame, "free_spins_won");
                w = free;
                break;
            case EGameWindow.wnd_open_new_game:
                Window_Open_New_Game open = root.AddComponent<Window_Open_New_Game>();
                open.labelGame = Label(frame, "message");
                open.progressBar = Slider(frame, "new_game_progress");
                Button(frame, "open_game", open.on_button_play);
                w = open;
                break;
            case EGameWindow.wnd_promo:
                Window_Promo promo = root.AddComponent<Window_Promo>();
                promo.grid = Child(frame, "grid").transform;
                w = promo;
                break;
            case EGameWindow.wnd_wheel_fortune:
                Window_Wheel_Fortune wheel = root.AddComponent<Window_Wheel_Fortune>();
                wheel.wheel = Child(frame, "wheel").transform;
                wheel.labelPrize = Label(frame, "prize");
                wheel.buttonSpin = Button(frame, "wheel_spin", wheel.on_button_spin);
                // Eight lamps, wheel_light1 to wheel_light8, each a child of the wheel with a
                // Light and a LightsOnWheel.
                wheel.lamps = new LightsOnWheel[8];
                for (int i = 0; i < wheel.lamps.Length; i++)
                {
                    GameObject lamp = Child(wheel.wheel.gameObject, "wheel_light" + (i + 1));
                    lamp.AddComponent<Light>();
                    wheel.lamps[i] = lamp.AddComponent<LightsOnWheel>();
                }
                return Finish(root, frame, wheel);
            default:
                // level up, rate us, out of coins: a plain window with its text.
                w = root.AddComponent<WindowBase>();
                // Apart from level up and rate us, any type reaching here shows "OUT OF COINS".
                Label(frame, "message", type == EGameWindow.wnd_level_up ? "LEVEL UP!" : type == EGameWindow.wnd_rate_us ? "RATE US" : "OUT OF COINS");
                break;
        }
        // The shared button is added after the frame's other children and closes through the base
        // hide.
        Button(frame, "ok", w.hide);
        return Finish(root, frame, w);
    }

    static GameObject Finish(GameObject root, GameObject frame, WindowBase w)
    {
        w.window = frame.transform;
        // The shadow hangs under the root beside the frame, so it is inside the window for
        // CoveredBy.
        w.backgound_shadow = Sprite(root, "shadow");
        return root;
    }

    /// <summary>
    /// A face-down card of the card game: locked while a card is revealed; its label shows the prize.
    /// </summary>
    static UILabel Card(GameObject frame, int n, System.Action pick)
    {
        UIButton card = Button(frame, "card_" + n, pick);
        // The locker goes on each card button.
        card.gameObject.AddComponent<UICardsButtonLocker>();
        // The card's prize label, starting at "?", is what goes in labelCards.
        return Label(card.gameObject, "card_" + n + "_prize", "?");
    }
}
