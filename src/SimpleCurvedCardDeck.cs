/*
 * Lays cards out in a row along x and bends the row in z with one full cosine wave across the deck
 * width.
 */
using UnityEngine;

public class SimpleCurvedCardDeck : CardDeckInterface
{
    /// <summary>
    /// Cosinus Curve strength 
    /// </summary>
    [Tooltip("Cosinus Curve strength ")]
    public float curveStrength = 3;

    protected override void ReArrangeCards()
    {
        float minX = -sizeX / 2f;
        float maxX = sizeX / 2f;

        for (int i = 0; i < cards.Count; i++)
        {
            // Each later card sits one cardSpacing further toward -x, and offsett shifts the whole
            // row.
            float x = (-i + offsett) * cardSpacing;

            // t maps x from -sizeX/2..sizeX/2 to 0..1. Both ends get z = +curveStrength and the
            // centre gets -curveStrength.
            float t = (x - minX) / (maxX - minX);

            Vector3 pos = new Vector3(x, 0, Mathf.Cos(t * Mathf.PI * 2f) * curveStrength);

            if (cards[i] != null)
            {
                cards[i].transform.localPosition = pos;
            }
        }
    }

    protected override void Init()
    {
    }
}
