/// <summary>
/// Layout settings of the game. m_ExtraLabelShift moves the labels of the extra-mark animations
/// (AnimationInfo adds it to 49); it is text holding a number.
/// </summary>
public class GameConfData
{
    public static readonly GameConfData Instance = new GameConfData();

    public string m_ExtraLabelShift = "0";
}
