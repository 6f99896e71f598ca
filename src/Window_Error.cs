using UnityEngine.Events;

/// <summary>
/// wnd_error: dismissing it runs the action it was given (UnityAction), then closes it.
/// </summary>
public class Window_Error : WindowBase
{
    UnityAction action;

    public override void Init(object init_params)
    {
        action = init_params as UnityAction;
    }

    public void on_button_ok()
    {
        if (action != null)
        {
            action();
        }
        hide();
    }

    public override void OnBack()
    {
        on_button_ok();
    }
}
