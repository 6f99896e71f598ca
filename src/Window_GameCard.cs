using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// wnd_bonus_game: three face-down cards. Picking one raises OnStartRevealEvent, after reveal_time
/// shows on the card a prize of a random multiple of the stake (bet x lines), pays it, raises
/// OnFinishRevealEvent and closes the window.
/// </summary>
public class Window_GameCard : WindowBase
{
    public static event Action OnStartRevealEvent;
    public static event Action OnFinishRevealEvent;

    public UILabel[] labelCards;
    public int[] multipliers = { 2, 5, 10 };
    public float reveal_time = 1f;
    public float close_delay = 1.5f;

    bool picked = false;

    public void on_button_card_1()
    {
        pick(0);
    }

    public void on_button_card_2()
    {
        pick(1);
    }

    public void on_button_card_3()
    {
        pick(2);
    }

    void pick(int card)
    {
        if (picked)
        {
            return;
        }
        picked = true;
        if (OnStartRevealEvent != null)
        {
            OnStartRevealEvent();
        }
        StartCoroutine(reveal(card));
    }

    IEnumerator reveal(int card)
    {
        float prize = multipliers[UnityEngine.Random.Range(0, multipliers.Length)] * World.player.get_last_bet() * World.player.get_last_bet_lines();
        yield return new WaitForSeconds(reveal_time);
        labelCards[card].text = string.Format("{0:0.##}", prize);
        World.player.update_monets(prize);
        if (OnFinishRevealEvent != null)
        {
            OnFinishRevealEvent();
        }
        yield return new WaitForSeconds(close_delay);
        hide();
    }
}
