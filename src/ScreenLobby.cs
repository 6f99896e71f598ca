/*
 * Lobby screen. It picks a random lobby music track in Init, may show an interstitial ad in Start,
 * and handles the play, video and back buttons.
 */
using UnityEngine;

public class ScreenLobby : ScreenBase
{
    /// <summary>
    /// Static, so after the first lobby opening it stays false for the rest of the session.
    /// </summary>
    static bool firstOpen = true;
    private bool AdsShow = false;

    public UIButton VideoButton;

    private bool showAd = true;
    private string backgroundMusicName = "1";

    public override EScreen GetScreenType()
    {
        return EScreen.lobby;
    }

    public override void Init(object init_params)
    {
        base.Init(init_params);
        // Chooses among the track names in LobbySounds, which grows as music loads finish; before
        // any load finishes, only "1" is there.
        backgroundMusicName = AssetsDownloader.LobbySounds[Random.Range(0, AssetsDownloader.LobbySounds.Count)];
        if (init_params != null)
            showAd = (bool)init_params;
    }

    public override void Start()
    {
        base.Start();
        // The first opening rolls for an ad only when interstitialOnOpen is set; later openings
        // always roll. The chance is lobbyInterstitialChance percent, so a value of 30 passes 30
        // of the 100 possible rolls. A lobbyInterstitial value of 2 shows a video, and any other
        // value shows a static ad.
        if (AdsManager.interstitialOnOpen || !firstOpen)
        {
            if (showAd && !World.GetBool("disable ads"))
            {
                if (Random.Range(0, 100) < AdsManager.lobbyInterstitialChance)
                {
                    if (AdsManager.lobbyInterstitial == 2)
                    {
                        AdsManager.ShowVideo();
                    }
                    else
                    {
                        AdsManager.ShowStatic();
                    }
                }
            }
        }
        firstOpen = false;
        VideoButton.isEnabled = AdsManager.Instance.isWatchForVideo;
    }

    public void on_button_play()
    {
        // Loads the slots screen with 1 as its init parameter.
        ScreenManager.load_screen(EScreen.slots, 1, false);
    }

    public void on_button_video()
    {
        AdsManager.ShowRewardedVideo();
    }

    public override void OnBack()
    {
        World.androidDialog.showDialog();
    }

    public override string GetBackGroungClipName()
    {
        return this.backgroundMusicName;
    }

    public override float GetBackGroungPitch()
    {
        return 1f;
    }
}
