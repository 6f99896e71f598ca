/// <summary>
/// wnd_mega_win: the big win window under its own type (EnableInWinAnim doubles its particles).
/// </summary>
public class Window_Mega_Win : Window_Big_Win
{
    public override EGameWindow GetWindowType()
    {
        return EGameWindow.wnd_mega_win;
    }
}
