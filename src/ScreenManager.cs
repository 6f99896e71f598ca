using UnityEngine;

/// <summary>
/// Holds the one screen on show. load_screen builds the new screen from its "Screens/&lt;name&gt;"
/// prefab, destroys the old one and calls Init in the same frame, after Awake and before Start.
/// The back key goes to the top window, else to the screen.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    /// <summary>
    /// False from load_screen until the new screen reports ScreenIsLoaded.
    /// </summary>
    public static bool IsLoaded { get; private set; }

    /// <summary>
    /// Set as soon as the screen is built, so its Start can already read it (SoundManager does).
    /// </summary>
    public static ScreenBase current_screen;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            on_back();
        }
    }

    static void on_back()
    {
        WindowData window = WindowManager.current_window;
        if (window != null)
        {
            window.windowBase.OnBack();
        }
        else if (current_screen != null)
        {
            current_screen.OnBack();
        }
    }

    /// <summary>
    /// with_transition covers the change with the Transition screen until the new screen has
    /// loaded.
    /// </summary>
    public static void load_screen(EScreen screen, object init_params = null, bool with_transition = false)
    {
        IsLoaded = false;
        if (with_transition)
        {
            Transition.Set(true);
        }
        if (current_screen != null)
        {
            Destroy(current_screen.gameObject);
        }
        GameObject go = (GameObject)Instantiate(Resources.Load("Screens/" + screen));
        current_screen = go.GetComponent<ScreenBase>();
        current_screen.Init(init_params);
    }

    public static void ScreenIsLoaded(EScreen screen)
    {
        IsLoaded = true;
        Transition.Set(false);
    }
}
