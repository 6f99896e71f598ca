/*
 * Greys out and disables a button while a card reveal in Window_GameCard runs, and restores it
 * when the reveal finishes. Awake subscribes to the reveal start and finish events and finds the
 * button. The is_locked flag turns a repeated lock or unlock request into a no-op.
 */
using UnityEngine;

public class UICardsButtonLocker : MonoBehaviour
{
    public bool includeLabels = default;
    public BoxCollider _collider;


    private UIButton button = default;


    private bool is_locked = false;


    #region Events

    private void Awake()
    {
        Window_GameCard.OnStartRevealEvent += Lock;
        Window_GameCard.OnFinishRevealEvent += Unlock;
        if (_collider == null) _collider = gameObject.GetComponent<BoxCollider>();
        // The UIButton must be on the same object, because LockWidgets uses it and its collider
        // without a null check.
        button = GetComponent<UIButton>();
    }

    private void Lock() { StartCoroutine(LockWidgets(true)); }
    private void Unlock() { StartCoroutine(LockWidgets(false)); }

#endregion


#region Logic

    /// <summary>
    /// This is a coroutine but never yields after the check, so it runs to the end in the frame it
    /// is started. Because it starts through StartCoroutine, the object must be active when the
    /// events arrive.
    /// </summary>
    System.Collections.IEnumerator LockWidgets(bool _lock)
    {
        if ((_lock && is_locked) || (!_lock && !is_locked))
        {
            yield break;
        }

        is_locked = _lock;
        if (is_locked)
        {
            button.GetComponent<Collider>().enabled = false;
            button.SetState(UIButtonColor.State.Disabled, true);
            // Only direct children are tinted: gray when locked and white when unlocked, replacing
            // any colour they had before.
            foreach (Transform col in button.transform)
            {
                UIWidget widget = null;
                if (widget = col.GetComponent<UIWidget>())
                {
                    widget.color = Color.gray;
                }
            }
        }
        else
        {
            button.GetComponent<Collider>().enabled = true;
            button.SetState(UIButtonColor.State.Normal, true);
            foreach (Transform col in button.transform)
            {
                UIWidget widget = null;
                if (widget = col.GetComponent<UIWidget>())
                {
                    widget.color = Color.white;
                }
            }
        }
    }

    #endregion

    private void OnDestroy()
    {
        Window_GameCard.OnStartRevealEvent -= Lock;
        Window_GameCard.OnFinishRevealEvent -= Unlock;
    }
}
