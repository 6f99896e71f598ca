using System;

/// <summary>
/// One window request: its type, the parameters handed to Init and the close callback. windowBase
/// is set once the window is shown, and is null (destroyed) after it closes.
/// </summary>
public class WindowData
{
    public EGameWindow type;
    public object init_params;
    public Action<WindowData> on_close;
    public WindowBase windowBase;

    public WindowData(EGameWindow type, object init_params, Action<WindowData> on_close)
    {
        this.type = type;
        this.init_params = init_params;
        this.on_close = on_close;
    }

    public void hide()
    {
        if (windowBase != null)
        {
            windowBase.hide();
        }
    }
}
