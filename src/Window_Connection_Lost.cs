using System.Collections.Generic;
using System.Threading;
using UnityEngine.Events;

/// <summary>
/// wnd_connection_lost, wnd_no_internet and wnd_notification. Init takes
/// object[]{tokens, leave, close, retry, freeze}; any entry may be null and is then skipped.
/// Leave cancels the tokens and runs leave; every close that is not a leave runs close, and after
/// it, on a retry, retry. freeze runs when the window opens.
/// </summary>
public class Window_Connection_Lost : WindowBase
{
    List<CancellationTokenSource> tokens;
    UnityAction leave;
    UnityAction close;
    UnityAction retry;
    bool left = false;
    bool retried = false;

    public override void Init(object init_params)
    {
        object[] actions = (object[])init_params;
        tokens = actions[0] as List<CancellationTokenSource>;
        leave = actions[1] as UnityAction;
        close = actions[2] as UnityAction;
        retry = actions[3] as UnityAction;
        UnityAction freeze = actions[4] as UnityAction;
        if (freeze != null)
        {
            freeze();
        }
    }

    public void on_button_leave()
    {
        left = true;
        if (tokens != null)
        {
            foreach (CancellationTokenSource source in tokens)
            {
                if (source != null && !source.IsCancellationRequested)
                {
                    source.Cancel();
                }
            }
        }
        if (leave != null)
        {
            leave();
        }
        hide();
    }

    public void on_button_retry()
    {
        retried = true;
        hide();
    }

    public void on_button_close()
    {
        hide();
    }

    public override void OnWindowClose()
    {
        base.OnWindowClose();
        if (!left && close != null)
        {
            close();
        }
        // Retry runs after the close action, so what retry sets stands.
        if (retried && retry != null)
        {
            retry();
        }
    }
}
