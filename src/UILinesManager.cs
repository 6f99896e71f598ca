/*
 * Shows and hides paylines on the slot and plays the winning lines one after another. Init must be
 * called with the model and controller before any show or hide method, since those read m_slot.
 * Spin, double-lose, bet and line-count events clear the stored won lines, and a spin also hides
 * every line. ShowWonLines starts the cycle. ShowLine is given this gameObject, and
 * OnEndLineAnimation moves on to the next line.
 */
using System.Collections.Generic;
using UnityEngine;

public class UILinesManager : MonoBehaviour
{
    private List<SpinResult.WonLineInfo> won_lines = new List<SpinResult.WonLineInfo>();
    public Texture winLines = default;
    private int current_animationLine = 0;


    private SlotModel m_slot;
    private UISlotController m_slot_controller;

    #region Events

    void Awake()
    {
        WinDoubleManager.OnDoubleLoseEvent += ResetAnimation;
        UISlotController.OnSpinEvent += ResetAnimation;
        UISlotController.OnSpinEvent += HideAllLines;
        Player.onLinesCountUpdated += OnLinesCountChanged;
        Player.onPlayerBetChanged += OnBetChanged;
    }

    void OnLinesCountChanged(int lines_count)
    {
        ResetAnimation();
    }

    void OnBetChanged(float _old, float _new)
    {
        ResetAnimation();
    }

#endregion

#region Logic

    public void Init(SlotModel model, UISlotController controller)
    {
        m_slot = model;
        m_slot_controller = controller;
    }

    internal void ResetAnimation()
    {
        // Replacing the list ends the cycle: with an empty list, AnimateNextWonLine does nothing,
        // so the next OnEndLineAnimation stops there.
        won_lines = new List<SpinResult.WonLineInfo>();
    }

    internal void HideAllLines()
    {
        // lines_info is indexed from 1 up to and including the level's maximum line count.
        for (int i = 1; i <= GameData.max_lines(World.player.get_level()); i++)
        {
            m_slot.lines_info[i].HideLine();
        }
    }

    internal void ShowAllLines()
    {
        won_lines = m_slot.GetSpinResult().GetWonLines();
        foreach (SpinResult.WonLineInfo wonLine in won_lines)
        {
            m_slot.lines_info[wonLine.line_id].ShowLine(m_slot_controller, null, null, 30);
        }
    }

    internal void ShowWonLines()
    {
        current_animationLine = 0;
        won_lines = m_slot.GetSpinResult().GetWonLines();

        AnimateNextWonLine();
    }

    internal void ShowCurrentLines(int lines)
    {
        for (int i = 1; i <= GameData.max_lines(World.player.get_level()); i++)
        {
            m_slot.lines_info[i].ShowLine(m_slot_controller, null, null, lines);
        }
    }

    private void AnimateNextWonLine()
    {
        if (won_lines.Count > 0)
        {
            // The index wraps to 0, so the cycle repeats while the list has entries; with three
            // won lines it plays 0, 1, 2, 0 and so on.
            if (current_animationLine >= won_lines.Count)
            {
                current_animationLine = 0;
            }
            SoundManager.PlayFX("Win");
            m_slot.lines_info[won_lines[current_animationLine].line_id].ShowLine(m_slot_controller, won_lines[current_animationLine], gameObject);
        }
    }

    private void OnEndLineAnimation(UITweener sender)
    {
        current_animationLine++;
        AnimateNextWonLine();
    }

#endregion

    void OnDestroy()
    {
        WinDoubleManager.OnDoubleLoseEvent -= ResetAnimation;
        UISlotController.OnSpinEvent -= ResetAnimation;
        UISlotController.OnSpinEvent -= HideAllLines;
        Player.onLinesCountUpdated -= OnLinesCountChanged;
        Player.onPlayerBetChanged -= OnBetChanged;
    }
}
