/// <summary>
/// wnd_open_new_game: offers the game unlocked at this level (game n opens at level (n-1)*3). Play
/// opens it when it is downloaded, else downloads it with progress; AssetsDownloader opens it when
/// the download ends while this window is open.
/// </summary>
public class Window_Open_New_Game : WindowBase
{
    public UILabel labelGame;
    public UISlider progressBar;

    int num;

    public override void Init(object init_params)
    {
        num = World.player.get_level() / 3 + 1;
        labelGame.text = "GAME " + num;
        progressBar.gameObject.SetActive(false);
    }

    public void on_button_play()
    {
        if (AssetsDownloader.DownloadTasks.ContainsKey(num))
        {
            return;
        }
        if (World.GetBool("finish_download_" + num))
        {
            UISpinButton.AutoMode = false;
            hide();
            ScreenManager.load_screen(EScreen.slots, num, true);
            return;
        }
        progressBar.value = 0f;
        progressBar.gameObject.SetActive(true);
        progressBar.foregroundWidget.gameObject.SetActive(true);
        AssetsDownloader.Download(num, progressBar);
    }
}
