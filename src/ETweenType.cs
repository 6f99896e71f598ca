/// <summary>
/// Selects SlotTweenManager's scale curve; elemet_win falls to the default pulse curve.
/// </summary>
public enum ETweenType
{
    window_show,
    window_hide,
    elemet_win
}
