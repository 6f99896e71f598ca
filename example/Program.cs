using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Starts the game (Scene.Boot) and reads one command a line from standard input until `quit` or
/// the end of input. The data folder is the first argument, else $SLOTS_DATA, else ./data.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scene.Boot(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SLOTS_DATA"));
        string line;
        while ((line = Console.ReadLine()) != null && Commands.Run(line))
        {
        }
    }
}

/// <summary>
/// The player's input, as NGUI's UICamera sends it: the event reaches the object inside a frame
/// (so Task continuations started by a handler run on the engine's scheduler).
/// </summary>
public class Pointer : MonoBehaviour
{
    public static Action pending;

    void Update()
    {
        Action action = pending;
        pending = null;
        if (action != null)
        {
            action();
        }
    }
}

/// <summary>
/// The example's commands, one per line. Run returns false on `quit`.
/// </summary>
public static class Commands
{
    public const float Frame = 0.05f;

    public static bool Run(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
        {
            return true;
        }
        Console.WriteLine("> " + line.Trim());
        string name = w.Length > 1 ? w[1] : string.Empty;
        switch (w[0])
        {
            case "quit":
                return false;
            case "click":
                Send(name, go => go.SendMessage("OnClick"), true);
                break;
            case "press":
                Send(name, go => go.SendMessage("OnPress", true), true);
                break;
            case "release":
                Send(name, go => go.SendMessage("OnPress", false), true);
                break;
            case "drag":
                float dx = w.Length > 2 ? float.Parse(w[2], CultureInfo.InvariantCulture) : 0f;
                Send(name, go => go.SendMessage("OnDrag", new Vector2(dx, 0)), false);
                break;
            case "back":
                Input.PressKey(KeyCode.Escape);
                EngineLoop.Tick(Frame);
                break;
            case "wait":
                EngineLoop.Run(w.Length > 1 ? float.Parse(name, CultureInfo.InvariantCulture) : 1f, Frame);
                break;
            case "offline":
            case "online":
                Application.internetReachability = w[0] == "offline" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                EngineLoop.Tick(Frame);
                break;
            case "show":
                Console.Write(Show());
                break;
            default:
                Console.WriteLine("commands: click NAME | press NAME | release NAME | drag NAME DX | back | wait SECONDS | offline | online | show | quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// The newest active scene object of that name, or null.
    /// </summary>
    public static GameObject Find(string name)
    {
        return EngineLoop.SceneObjects.LastOrDefault(go => go.name == name && go.activeInHierarchy);
    }

    static void Send(string name, Action<GameObject> message, bool button)
    {
        GameObject go = Find(name);
        if (go == null)
        {
            Console.WriteLine("no active object " + name);
            return;
        }
        // What the touch reaches is decided in the frame that delivers it.
        Pointer.pending = () =>
        {
            string cover = CoveredBy(go);
            if (cover != null)
            {
                Console.WriteLine(name + " is covered by " + cover);
            }
            else if (button && !Enabled(go))
            {
                Console.WriteLine(name + " is disabled");
            }
            else
            {
                message(go);
            }
        };
        EngineLoop.Tick(Frame);
    }

    /// <summary>
    /// What catches the touch before the object, as NGUI's colliders do: the top open window's
    /// shadow covers all outside it, and the lobby's bonus_panel, while its collider is on, covers
    /// the lobby. Null when the object is reachable.
    /// </summary>
    static string CoveredBy(GameObject go)
    {
        WindowData top = WindowManager.current_window;
        if (top != null)
        {
            return Inside(go, top.windowBase.gameObject) ? null : top.type.ToString();
        }
        GameObject panel = Find("bonus_panel");
        if (panel != null && panel.GetComponent<Collider>().enabled && go != panel && Inside(go, panel.transform.parent.gameObject))
        {
            return "bonus_panel";
        }
        return null;
    }

    static bool Inside(GameObject go, GameObject root)
    {
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            if (t.gameObject == root)
            {
                return true;
            }
        }
        return false;
    }

    static bool Enabled(GameObject go)
    {
        Collider collider = go.GetComponent<Collider>();
        UIButton button = go.GetComponent<UIButton>();
        return (collider == null || collider.enabled) && (button == null || button.isEnabled);
    }

    /// <summary>
    /// The current screen and window, the player's numbers, then by object name each active
    /// label's text, slider value, lamp sprite and reel marks, then the buttons that take a click and
    /// those that refuse it.
    /// </summary>
    public static string Show()
    {
        StringBuilder s = new StringBuilder();
        List<GameObject> roots = EngineLoop.SceneObjects.Where(go => go.transform.parent == null && go.activeInHierarchy).ToList();
        ScreenBase screen = ScreenManager.current_screen;
        List<string> windows = roots.Where(go => go.GetComponent<WindowBase>() != null).Select(go => go.name.Replace("(Clone)", "")).ToList();
        s.AppendLine("screen: " + (screen != null ? screen.GetScreenType().ToString() : "none")
            + "   window: " + (windows.Count > 0 ? string.Join(", ", windows) : "none"));
        Player p = World.player;
        if (p != null)
        {
            s.AppendLine(string.Format(CultureInfo.InvariantCulture,
                "player: coins {0:0.##}  level {1}  experience {2:0.##}  bet {3:0.##} x {4} lines  free spins {5}",
                p.get_monets(), p.get_level(), p.get_experience(), p.get_last_bet(), p.get_last_bet_lines(), p.get_free_spins_count()));
        }
        List<string> on = new List<string>();
        List<string> off = new List<string>();
        foreach (GameObject root in roots)
        {
            Describe(root.transform, s, on, off);
        }
        s.AppendLine("  buttons on: " + string.Join(" ", on));
        s.AppendLine("  buttons off: " + string.Join(" ", off));
        return s.ToString();
    }

    static void Describe(Transform t, StringBuilder s, List<string> on, List<string> off)
    {
        GameObject go = t.gameObject;
        if (!go.activeInHierarchy)
        {
            return;
        }
        UILabel label = go.GetComponent<UILabel>();
        TMPro.TextMeshPro tmp = go.GetComponent<TMPro.TextMeshPro>();
        UISlider slider = go.GetComponent<UISlider>();
        UISprite sprite = go.GetComponent<UISprite>();
        UIBaraban reel = go.GetComponent<UIBaraban>();
        string text = label != null ? (label.alpha > 0 ? label.text : null) : tmp != null ? tmp.text : null;
        if (text != null)
        {
            s.AppendLine("  " + go.name + ": \"" + text.Replace("\n", "\\n") + "\"");
        }
        if (go.GetComponent<UIButton>() != null || go.GetComponent<Collider>() != null)
        {
            (Enabled(go) ? on : off).Add(go.name);
        }
        else if (sprite != null && !(sprite is UIBarabanSprite) && !string.IsNullOrEmpty(sprite.spriteName))
        {
            s.AppendLine("  " + go.name + ": sprite " + sprite.spriteName);
        }
        if (slider != null)
        {
            s.AppendLine("  " + go.name + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }
        if (reel != null)
        {
            s.AppendLine("  reel" + reel.id + ": " + string.Join(" ", ReelMarks(reel)));
            return;
        }
        foreach (Transform child in t)
        {
            Describe(child, s, on, off);
        }
    }

    /// <summary>
    /// The marks a reel shows, top to bottom: its cells inside the visible height.
    /// </summary>
    public static List<string> ReelMarks(UIBaraban reel)
    {
        float half = reel.visible_size.y / 2f;
        List<UIBarabanSprite> cells = new List<UIBarabanSprite>();
        foreach (Transform child in reel.transform)
        {
            UIBarabanSprite cell = child.GetComponent<UIBarabanSprite>();
            if (cell != null && Math.Abs(child.localPosition.y) < half)
            {
                cells.Add(cell);
            }
        }
        return cells.OrderByDescending(c => c.transform.localPosition.y).Select(c => c.spriteName).ToList();
    }
}
