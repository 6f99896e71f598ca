// Stands in for the game's ad mediation (AdsManager): logs what would show; no rewarded video is ever watched.
using UnityEngine;

public class AdsManager
{
    public static bool interstitialOnOpen = false;
    /// <summary>Percent chance of an interstitial when the lobby opens.</summary>
    public static int lobbyInterstitialChance = 30;
    /// <summary>2 = video interstitial; anything else = static.</summary>
    public static int lobbyInterstitial = 1;

    public static AdsManager Instance { get; } = new AdsManager();

    /// <summary>Whether a rewarded video is ready to watch: never, here.</summary>
    public bool isWatchForVideo
    {
        get { return false; }
    }

    public static void ShowVideo()
    {
        Debug.Log("[ads] video interstitial");
    }

    public static void ShowStatic()
    {
        Debug.Log("[ads] static interstitial");
    }

    public static void ShowRewardedVideo()
    {
        Debug.Log("[ads] rewarded video requested: none available, nothing watched");
    }
}
