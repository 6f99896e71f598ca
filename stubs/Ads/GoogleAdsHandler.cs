// Stands in for the game's Google banner ads (GoogleAdsHandler): logs the banner being shown and hidden.
using UnityEngine;

public static class GoogleAdsHandler
{
    public static void ShowBanner()
    {
        Debug.Log("[ads] banner shown");
    }

    public static void HideBanner()
    {
        Debug.Log("[ads] banner hidden");
    }
}
