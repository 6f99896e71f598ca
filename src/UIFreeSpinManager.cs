/*
 * Slides this panel up by 60 units while the player has free spins and back to its origin when
 * they run out, keeping the label at "FREE SPINS x" plus the count. When the count reaches zero
 * with start false, it also plays an exit sound.
 */
using UnityEngine;

public class UIFreeSpinManager : MonoBehaviour
{
    public Transform panelFreeSpin;
    public UILabel labelFreeSpins;
    bool is_visible;
    void Awake()
    {
        Player.onFreeSpinCountChanged += OnFreeSpinsCountChaged;
    }

    void OnFreeSpinsCountChaged(int count, bool start)
    {
        if(count == 0 && !start)
        {
            SoundManager.PlayFX("Scatter Out");
        }

        Show(count > 0);

        labelFreeSpins.text = "FREE SPINS x" + count.ToString();
    }

    void Show(bool show)
    {
        is_visible = show;
        TweenPosition.Begin(gameObject, 0.5f, show ? new Vector3(0, 60): Vector3.zero);
    }

    void OnDestroy()
    {
        Player.onFreeSpinCountChanged -= OnFreeSpinsCountChaged;
    }
}
