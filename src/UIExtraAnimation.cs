/*
 * Builds suspense when special marks land. At spin start it counts marks of the chosen type across
 * all reels, and with two or more it lengthens the spin of later reels. When a reel stops, a sound
 * plays just before the first slowed reel, and marks on reels that carry them animate. At the end
 * of a spin with more than two marks, every such mark animates again. All of this is rebuilt in
 * OnSpinEvent from GetMarksResult, so the reel results must be set when the spin event fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIExtraAnimation : MonoBehaviour
{
    public UISlotController slotController;
    private bool canAnimate;
    private int marksCount;
    private int minBarabanId;
    private List<int> marksOnBarabans = new List<int>();
    public EExtraMarkType mark_for_action = EExtraMarkType.bonus;

    void Start()
    {
        UIBaraban.OnBarababanStop += OnBarababanStop;
        UISlotController.OnSpinEvent += OnSpinEvent;
        UISlotController.OnStopEvent += OnStopEvent;
    }


    void OnSpinEvent()
    {
        canAnimate = false;
        marksCount = 0;
        marksOnBarabans = new List<int>();

        for (int i = 0; i < slotController.barabans.Length; i++)
        {
            UIBaraban baraban = slotController.barabans[i];
            List<MarkInfo> marks = baraban.GetMarksResult();

            marks.ForEach(mark =>
            {
                if (mark.markType == mark_for_action)
                {
                    // A reel with two marks adds its index twice, so the list counts marks, not
                    // reels.
                    marksCount++;
                    marksOnBarabans.Add(i);
                }
                return;
            });
        }

        canAnimate = marksCount >= 2;
        if (canAnimate)
        {
            marksOnBarabans.Sort();
            // The anchor is the highest reel index, or the third mark's reel when there are three
            // or more. For example, marks on reels 0 and 2 give 2, and marks on reels 0, 1, 3 and
            // 4 give 3.
            minBarabanId = marksOnBarabans[marksOnBarabans.Count - 1];
            if (marksOnBarabans.Count >= 3)
            {
                minBarabanId = marksOnBarabans[2];
            }
            // If the anchor is the last reel, no later reel is left to slow down, so the effect is
            // dropped.
            if (minBarabanId == slotController.barabans.Length - 1)
            {
                canAnimate = false;
                return;
            }

            // With exactly two marks, slowing starts on the reel after the anchor; with more, it
            // starts on the anchor itself. For example, two marks on reels 0 and 2 of five slow
            // reels 3 and 4, and three marks on reels 0, 1 and 3 slow reels 3 and 4.
            minBarabanId += marksCount == 2 ? 1 : 0;

            for (int i = 0; i < slotController.barabans.Length; i++)
            {
                if (i >= minBarabanId)
                {
                    slotController.barabans[i].PrologRotation(2.2f);
                }
            }
        }
    }

    void OnBarababanStop(UIBaraban baraban)
    {
        // The sound plays when the reel just before the first slowed reel stops.
        if (canAnimate && baraban.id == minBarabanId - 1)
        {
            SoundManager.PlayFX("bonus_rotation", true, 1);
        }
        if (canAnimate && marksOnBarabans.Contains(baraban.id))
        {
            foreach (UIBarabanSprite sprite in baraban.GetSpritesResult())
            {
                if (sprite.markInfo.markType == mark_for_action)
                {
                    sprite.AnimateExtra();
                }
            }
        }
    }

    void OnStopEvent()
    {
        // This needs strictly more than two marks; with exactly two, only the animation when each
        // reel stops is played.
        if (marksCount > 2)
        {
            for (int i = 0; i < slotController.barabans.Length; i++)
            {
                foreach (UIBarabanSprite sprite in slotController.barabans[i].GetSpritesResult())
                {
                    if (sprite.markInfo.markType == mark_for_action)
                    {
                        sprite.AnimateExtra();
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        UIBaraban.OnBarababanStop -= OnBarababanStop;
        UISlotController.OnSpinEvent -= OnSpinEvent;
        UISlotController.OnStopEvent -= OnStopEvent;
    }
}
