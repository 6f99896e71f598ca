/*
 * Decides at startup whether the promo button can be shown from images already cached on disk or
 * whether a fresh download is needed. Start fixes the cache folder and hooks both this class's
 * event and PromoCacher's event to reveal the button. Init then compares the cached file count
 * with the size stored from the last request and checks the expiry timer. If either check fails, a
 * PromoCacher is created to refetch and raise its own ready event.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using OnePF;
using UnityEngine;

[Obfuscation(Exclude=true)]
public class PromoController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is null until the first controller has started; it ends with a separator
    /// so file names can be appended directly.
    /// </summary>
    public static string FullPath;
    public static readonly string Extension = ".data";
    public static readonly string TIMER_KEY = "PromoTimer";
    public static readonly string REQUEST_SIZE_KEY = "PromoRequestSize";
    public static readonly string HAS_NEW_APPS = "ShowNewLabel";
    private static string base_url = "http://otherapps.example/ads2.json";
    public const int PROMO_HOURS = 24;
		
    public static event Action OnPromoReady;
    public static JSON[] promos_array;
    public static  JSON[] dev_apps_array;

    public GameObject button_promo;

    private string[] files;

    // Use this for initialization
    void Start()
    {
        FullPath = Application.persistentDataPath + Path.DirectorySeparatorChar + "promo" + Path.DirectorySeparatorChar;
        button_promo.SetActive(false);
        // Both events lead to the same handler, so the button appears whether the cache is already
        // valid or PromoCacher finishes later.
        OnPromoReady += show_button_promo;
        PromoCacher.OnPromoReady += show_button_promo;
        Init();
    }

    void OnDestroy()
    {
        OnPromoReady -= show_button_promo;
        PromoCacher.OnPromoReady -= show_button_promo;
    }

    private void show_button_promo()
    {
        button_promo.SetActive(true);
    }

    public void Init()
    {
        if (!Directory.Exists(FullPath))
            Directory.CreateDirectory(FullPath);
        files = Directory.GetFiles(FullPath).Where(x => x.EndsWith(Extension)).ToArray();

        // The cache is reused only when there are at least as many files as the last request
        // reported and the 24-hour expiry has not been reached.
        if (files.Length >= PlayerPrefs.GetInt(REQUEST_SIZE_KEY) && button_promo != null && !TimerPassed())
        {
            OnPromoReady();
        }
        else
        {
            GameObject g = new GameObject("Temp promo cacher");
            // The cacher lives on its own object that survives scene loads, so a scene change does
            // not cut the download short.
            DontDestroyOnLoad(g);
            g.AddComponent<PromoCacher>().Cache(base_url);
        }
    }

    /// <summary>
    /// Returns true when no expiry was ever stored. Otherwise it compares the stored
    /// DateTime.ToBinary value, written by PromoCacher as now plus PROMO_HOURS, with the current
    /// binary time.
    /// </summary>
    private bool TimerPassed()
    {
        string value = PlayerPrefs.GetString(TIMER_KEY, string.Empty);
        if (value.Length <= 0)
            return true;
        else
            return long.Parse(value) - DateTime.Now.ToBinary() <= 0;
    }

    [Obfuscation(Exclude=true)]
    private void OpenPromo()
    {
        WindowManager.show_window(EGameWindow.wnd_promo, null, null);
    }
}
