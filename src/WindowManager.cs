using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the popups from the "Windows/&lt;type&gt;" prefabs. Windows are scene roots, outside the
/// screens, so a window shown just before a screen change stays open. A request for a
/// type that is already open is dropped. Windows queued during a spin are shown one after another
/// by show_windows_list, which calls back once the last of them has closed.
/// </summary>
public class WindowManager : MonoBehaviour
{
    static List<WindowData> open_windows = new List<WindowData>();
    static List<WindowData> show_list = new List<WindowData>();
    static WindowData list_window;
    static Action on_list_closed;

    /// <summary>
    /// Queued windows not shown yet.
    /// </summary>
    public static int WindowsCountInList
    {
        get { return show_list.Count; }
    }

    /// <summary>
    /// The window opened last among those still open, or null.
    /// </summary>
    public static WindowData current_window
    {
        get
        {
            open_windows.RemoveAll(data => data.windowBase == null);
            return open_windows.Count > 0 ? open_windows[open_windows.Count - 1] : null;
        }
    }

    /// <summary>
    /// The kept object starts with no windows open or queued.
    /// </summary>
    void Awake()
    {
        open_windows.Clear();
        show_list.Clear();
        list_window = null;
        on_list_closed = null;
    }

    public static void show_window(EGameWindow type, object init_params = null, Action<WindowData> on_close = null)
    {
        open(new WindowData(type, init_params, on_close));
    }

    public static void add_window_to_show_list(EGameWindow type, object init_params = null, Action<WindowData> on_close = null)
    {
        show_list.Add(new WindowData(type, init_params, on_close));
    }

    public static void show_windows_list(Action on_closed)
    {
        on_list_closed = on_closed;
        if (list_window == null || list_window.windowBase == null)
        {
            show_next();
        }
    }

    /// <summary>
    /// Called by WindowBase.OnEndHide: the window leaves the open list, and if it came from the
    /// queue the next queued window opens (or the list's callback runs after the last).
    /// </summary>
    public static void OnWindowClose(WindowBase window)
    {
        open_windows.RemoveAll(data => data.windowBase == window);
        if (list_window != null && list_window.windowBase == window)
        {
            list_window = null;
            show_next();
        }
    }

    static void show_next()
    {
        while (show_list.Count > 0)
        {
            WindowData data = show_list[0];
            show_list.RemoveAt(0);
            if (open(data))
            {
                list_window = data;
                return;
            }
        }
        list_window = null;
        if (on_list_closed != null)
        {
            Action callback = on_list_closed;
            on_list_closed = null;
            callback();
        }
    }

    static bool open(WindowData data)
    {
        if (open_windows.Exists(w => w.type == data.type && w.windowBase != null))
        {
            return false;
        }
        GameObject go = (GameObject)Instantiate(Resources.Load("Windows/" + data.type));
        WindowBase window = go.GetComponent<WindowBase>();
        data.windowBase = window;
        window.windowData = data;
        window.OnWindowCloseAction = data.on_close;
        open_windows.Add(data);
        window.Init(data.init_params);
        window.show();
        return true;
    }
}
