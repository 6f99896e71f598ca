using UnityEngine;

public class PieCardDeck : CardDeckInterface
{
    protected override void Init()
    {
        loop = true;
    }

    protected override void ReArrangeCards()
    {
        for (int i = 0; i < cards.Count; i++)
        {
            // Fraction of a full turn for card i; with Size() 4 and offsett 0, card 1 sits at a
            // quarter turn.
            float angel = (i - offsett) / (Size()) * Mathf.PI * 2f;

            // Negating by radius puts card 0 at (0, -radius); z adds 0.001·radius per card.
            Vector3 pos = new Vector3(Mathf.Sin(angel), Mathf.Cos(angel), i * -0.001f) * -radius;

            if (cards[i] != null)
            {
                cards[i].transform.localPosition = pos;
            }
        }
    }

    protected override void IndexUpdate()
    {
        // With zero cards the clamps leave index at -1, then the next check returns.
        if (index < 0)
            index = 0;

        if (index > cards.Count - 1)
            index = cards.Count - 1;

        if (cards.Count <= 0)
            return;

        // Eased in degrees with LerpAngle, e.g. 4 cards and index 1 gives 90.
        float targetAngel = index / (float)cards.Count * 360f;
        float cardAngel = offsett / cards.Count * 360f;

        if (cardAngel != targetAngel)
        {
            if (cardAngel < targetAngel)
            {
                cardAngel = Mathf.LerpAngle(cardAngel, targetAngel, 0.1f * cardMoveSpeed);

                // Snaps once within 0.01 degrees so the easing ends.
                if (targetAngel - cardAngel < 0.01f)
                    cardAngel = targetAngel;
            }

            if (cardAngel > targetAngel)
            {
                cardAngel = Mathf.LerpAngle(cardAngel, targetAngel, 0.1f * cardMoveSpeed);

                if (cardAngel - targetAngel < 0.01f)
                    cardAngel = targetAngel;
            }

            offsett = cardAngel / 360 * cards.Count;
        }
    }
}
