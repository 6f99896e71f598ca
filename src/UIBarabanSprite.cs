/*
 * A reel cell sprite that follows its current mark and plays the mark's frame animation on
 * request. Setting markInfo resets any running animation and subscribes the cell to the
 * controller's bonus or scatter event when the mark is of that type. ResetAnimation, which is also
 * hooked to OnSpinEvent, removes those subscriptions, so a cell answers only for its current mark.
 * Animate and the event handlers start CreateAnimation, which builds a separate object carrying a
 * UISpriteAnimation or restarts the existing one.
 */
using UnityEngine; 
using System.Collections;
using System.Collections.Generic;

public class UIBarabanSprite : UISprite
{
    private MarkInfo m_markInfo = null;
    private UISpriteAnimation markAnimation = null;
    private GameObject child;

    protected override void Awake()
    {
        base.Awake ();

        // Hooked once on creation and removed in OnDestroy, so each spin clears the cell's
        // animation.
        UISlotController.OnSpinEvent += this.ResetAnimation;
    }

 

    public MarkInfo markInfo
    {
        get{ return m_markInfo; }
        set
        {
           
            m_markInfo = value;
            // ResetAnimation drops any earlier bonus or scatter subscription first, so reassigning
            // a mark does not subscribe twice; the assigned value must not be null.
            ResetAnimation();
             
            if(m_markInfo.markType == EExtraMarkType.bonus)
            {                   
                UISlotController.AnimateBonusEvent += this.AnimateBonus;
            }

            if(m_markInfo.markType == EExtraMarkType.scatter)
            {
                UISlotController.AnimateScatterEvent += this.AnimateScatter;
            } 
        }
    }

    public void Animate()
    {
        // With no animation atlas, or with an animation already built, the cell gets a TweenMark
        // pulse instead.
        if (this.markAnimation == null && m_markInfo.animationInfo != null && m_markInfo.animationInfo.atlas != null)
        {
            this.StartCoroutine(this.CreateAnimation());   
        }
        else
        {
            TweenMark.Begin (this.gameObject , this.transform.localScale);
        }
    }

    internal void AnimateExtra()
    {
        StartCoroutine(this.CreateAnimation());
    }

    internal void StopAnimateExtra()
    {
        if (this.markAnimation != null)
        {
            GameObject.Destroy(this.markAnimation.gameObject);
        }
        this.spriteName = m_markInfo.spriteName;
         
    }

    private void AnimateBonus()
    {
        if (m_markInfo.markType == EExtraMarkType.bonus)
        {
            this.StartCoroutine(this.CreateAnimation());
        }
    }
    private void AnimateScatter()
    {
         
            if (m_markInfo.markType == EExtraMarkType.scatter)
            {
                this.StartCoroutine(this.CreateAnimation());
            }
         
    }

    private IEnumerator CreateAnimation(bool loop = true, int fps = 15)
    {
        // An existing animation is restarted with the new settings rather than built again.
        if (this.markAnimation != null)
        {
            this.markAnimation.loop = loop;
            this.markAnimation.framesPerSecond = fps;
            this.markAnimation.ResetToBeginning();
            yield break;
        }

        GameObject go = new GameObject("Animation");
        // The animation object is a sibling under the reel, offset by -1 on z from the cell.
        go.transform.parent = this.transform.parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = this.transform.localPosition + new Vector3 (0,0, -1);  

        UISprite animationSprite = go.AddComponent<UISprite>();
        animationSprite.atlas = m_markInfo.animationInfo.atlas;

        this.markAnimation = go.AddComponent<UISpriteAnimation>();
        this.markAnimation.namePrefix = m_markInfo.animationInfo.prefix;
        this.markAnimation.loop = loop;
        this.markAnimation.framesPerSecond = fps;
        this.markAnimation.ResetToBeginning();
        
        // After 0.1 s the base sprite switches to the animation's sprite name, unless a spin has
        // reset the cell and destroyed the animation meanwhile.
        yield return new WaitForSeconds(0.1f);

        if (this.markAnimation != null)
            this.spriteName = m_markInfo.animationInfo.sprite;
    }

    private void ResetAnimation()
    { 
        this.spriteName = m_markInfo.spriteName;
        // Any children are destroyed along with the TweenMark, and the native size is restored.
        if (this.transform.childCount > 0)
        {  
            depth = 0;
            Destroy(this.transform.GetChild(0).gameObject);
            Destroy(GetComponent<TweenMark>());

            MakePixelPerfect();
        }

        UISlotController.AnimateBonusEvent -= this.AnimateBonus;
        UISlotController.AnimateScatterEvent -= this.AnimateScatter;

        if (this.markAnimation != null)
        {
            Destroy(this.markAnimation.gameObject);
        }
    }

    private void OnDestroy()
    {
        // Without this, the static events would keep calling this destroyed sprite.
        UISlotController.AnimateBonusEvent -= this.AnimateBonus;
        UISlotController.AnimateScatterEvent -= this.AnimateScatter;
        UISlotController.OnSpinEvent -= this.ResetAnimation;
    }
}
