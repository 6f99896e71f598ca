using Firebase.Auth;
using UnityEngine;

/// <summary>
/// The game's kept object: the sign-in service, the player and the flags kept across launches.
/// The start creates it once; the scene sets the shared atlas, font and exit dialog.
/// </summary>
public class World : MonoBehaviour
{
    public static World instance;

    public static Player player = new Player();

    /// <summary>
    /// The record a guest plays under: the device id, or the Facebook account linked to it.
    /// </summary>
    public static string AnonymousRealUserId;

    public static UIAtlas GameAtlas;
    public static Font GameFont;
    public static AndroidDialog androidDialog;

    public FirebaseAuth auth;

    /// <summary>
    /// The signed-in user, null when nobody is signed in.
    /// </summary>
    public static FirebaseUser user
    {
        get { return FirebaseAuth.DefaultInstance.CurrentUser; }
    }

    void Awake()
    {
        instance = this;
        auth = FirebaseAuth.DefaultInstance;
    }

    /// <summary>
    /// Flags are kept in PlayerPrefs, so they last across launches; an unknown key is false.
    /// </summary>
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key, 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    /// <summary>
    /// The bonus game that three bonus marks open: the card game or the wheel, at even odds.
    /// </summary>
    public static EGameWindow GetRandomGame()
    {
        return Random.Range(0, 2) == 0 ? EGameWindow.wnd_bonus_game : EGameWindow.wnd_wheel_fortune;
    }
}
