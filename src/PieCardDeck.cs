/*
 * Places cards around a circle and turns the circle smoothly toward the selected index. offsett is
 * a fractional position counted in cards: ReArrangeCards turns it into angles, and IndexUpdate
 * moves it toward index.
 */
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
            float angle = (i - offsett) / (Size()) * Mathf.PI * 2f;

            // Sine for x and cosine for y, scaled by -radius, put angle 0 at the bottom. The z
            // step is scaled by -radius as well.
            Vector3 pos = new Vector3(Mathf.Sin(angle), Mathf.Cos(angle), i * -0.001f) * -radius;

            if (cards[i] != null)
            {
                cards[i].transform.localPosition = pos;
            }
        }
    }

    protected override void IndexUpdate()
    {
        // The clamps run before the empty check, so with no cards index ends up at -1.
        if (index < 0)
            index = 0;

        if (index > cards.Count - 1)
            index = cards.Count - 1;

        if (cards.Count <= 0)
            return;

        // Example: index 2 of 8 cards aims for 90 degrees.
        float targetAngle = index / (float)cards.Count * 360f;
        float cardAngle = offsett / cards.Count * 360f;

        if (cardAngle != targetAngle)
        {
            if (cardAngle < targetAngle)
            {
                cardAngle = Mathf.LerpAngle(cardAngle, targetAngle, 0.1f * cardMoveSpeed);

                // Snaps to the target within 0.01 degrees so the easing actually ends.
                if (targetAngle - cardAngle < 0.01f)
                    cardAngle = targetAngle;
            }

            if (cardAngle > targetAngle)
            {
                cardAngle = Mathf.LerpAngle(cardAngle, targetAngle, 0.1f * cardMoveSpeed);

                if (cardAngle - targetAngle < 0.01f)
                    cardAngle = targetAngle;
            }

            // Turns the angle back into card units: 90 degrees with 8 cards gives offsett 2.
            offsett = cardAngle / 360 * cards.Count;
        }
    }
}
