using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A deck of cards laid out by a subclass. The deck's children are its cards; a PromoItem card is
/// numbered by its place (the first is game 1). A drag moves index by one card per DRAG_STEP
/// pixels (wrapping round when loop); IndexUpdate eases offsett after it each frame.
/// </summary>
public abstract class CardDeckInterface : MonoBehaviour
{
    /// <summary>
    /// Off while a window or the bonus is open: drags are ignored.
    /// </summary>
    public static bool isListenInput = true;

    public static event Action OnMoveCards;

    const float DRAG_STEP = 50f;

    public float radius = 300f;
    public float cardMoveSpeed = 1f;
    public float sizeX = 1000f;
    public float cardSpacing = 250f;

    protected List<Transform> cards = new List<Transform>();
    protected float offsett = 0;
    protected int index = 0;
    protected bool loop = false;

    float drag = 0;

    protected abstract void Init();

    protected abstract void ReArrangeCards();

    protected virtual void IndexUpdate()
    {
        offsett += (index - offsett) * Math.Min(1f, 0.1f * cardMoveSpeed);
        if (Math.Abs(index - offsett) < 0.001f)
            offsett = index;
    }

    protected int Size()
    {
        return cards.Count;
    }

    void Start()
    {
        Init();
        foreach (Transform child in transform)
        {
            cards.Add(child);
            PromoItem item = child.GetComponent<PromoItem>();
            if (item != null)
            {
                item.Init(item.texture.mainTexture as Texture2D, cards.Count);
            }
        }
    }

    void Update()
    {
        IndexUpdate();
        ReArrangeCards();
    }

    void OnDrag(Vector2 delta)
    {
        if (!isListenInput || cards.Count == 0)
            return;

        // A turn back starts the count afresh.
        if (drag * delta.x < 0)
            drag = 0;
        drag += delta.x;
        int step = (int)(drag / DRAG_STEP);
        if (step == 0)
            return;

        drag -= step * DRAG_STEP;
        index += step;
        if (loop)
            index = (index % cards.Count + cards.Count) % cards.Count;
        else
            index = Math.Clamp(index, 0, cards.Count - 1);

        if (OnMoveCards != null)
            OnMoveCards();
    }
}
