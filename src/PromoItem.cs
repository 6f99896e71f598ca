/*
 * Drives one slot tile in a list. It shows the slot's texture and lock state from the player's
 * level, and its download button and progress bar from AssetsDownloader's task table keyed by the
 * slot number. Tapping starts a download, opens a finished slot, or slides in an info bar for a
 * locked slot. The info bar is hidden again on a timer or when cards move.
 */
using UnityEngine;
using System.Collections;

public class PromoItem : MonoBehaviour {

    public UITexture texture;
    public UITexture textureRef;
    public UILabel numLabel;
    public GameObject downloadSprite;
    public GameObject lockSprite;
    public GameObject infoBar;
    public UISlider progressBar;
    public int num;


    public void Init(Texture2D texture, int num)
    {
        // Unsubscribed in OnDestroy so the static event does not keep calling into a destroyed
        // item.
        CardDeckInterface.OnMoveCards += hideUnlockInfo;
        this.num = num;
        this.texture.mainTexture = texture;
        this.texture.MakePixelPerfect();
        textureRef.mainTexture = texture;
        textureRef.MakePixelPerfect();
        // The download button shows only when the slot is neither downloading nor already
        // finished; the branches below may override this.
        downloadSprite.SetActive(!AssetsDownloader.DownloadTasks.ContainsKey(num) && !World.GetBool("finish_download_" + num));
        // Slot num unlocks at level (num - 1) * 3. For example, slot 3 needs level 6, and the
        // label then shows 6.
        if (World.player.get_level() < (num - 1) * 3)
        {
            this.texture.color = Color.gray;
            numLabel.text = ((num - 1) * 3).ToString();
            downloadSprite.SetActive(false);
            lockSprite.SetActive(true);
        }
        else if (AssetsDownloader.DownloadTasks.ContainsKey(num))
        {
            AssetsDownloader.DownloadTask dt = AssetsDownloader.DownloadTasks[num];
            progressBar.foregroundWidget.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(true);
            downloadSprite.SetActive(true);
            downloadSprite.GetComponent<UIButton>().normalSprite = "stop download";
            downloadSprite.GetComponent<UIButton>().isEnabled = true;
            progressBar.value = dt.progressVal;
            // Handing the bar and button to the running task lets it keep updating this tile's
            // progress.
            dt.progressBar = progressBar;
            dt.downloadSprite = downloadSprite;
        }
    }

    public void stopDownload()
    {
        downloadSprite.GetComponent<UIButton>().normalSprite = "download";
        downloadSprite.GetComponent<UIButton>().isEnabled = false;
        progressBar.foregroundWidget.gameObject.SetActive(false);
        progressBar.gameObject.SetActive(false);
        // The task component is destroyed before its key is removed, because the lookup needs the
        // entry still present.
        Destroy(AssetsDownloader.DownloadTasks[num]);
        AssetsDownloader.DownloadTasks.Remove(num);
    }

    public void on_download_clik()
    {
        // Taps are ignored while this slot is already downloading; cancelling goes through
        // stopDownload instead.
        if(AssetsDownloader.DownloadTasks.ContainsKey(num))
            return;
        if (World.player.get_level() < (num - 1) * 3)
        {
            StartCoroutine(showUnlockInfo());
        }
        else if (World.GetBool("finish_download_" + num))
        {
            ScreenManager.load_screen(EScreen.slots, num);
        }
        else
        {
            downloadSprite.GetComponent<UIButton>().normalSprite = "stop download";
            downloadSprite.GetComponent<UIButton>().isEnabled = true;
            progressBar.foregroundWidget.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(true);
            progressBar.value = 0f;
            AssetsDownloader.Download(this);
        }
    }

    private IEnumerator showUnlockInfo()
    {
        TweenPosition tp = null;
        // A tween is created only when none exists on the info bar, so repeated taps while it is
        // shown do not restart it.
        if (infoBar.GetComponent<TweenPosition>() == null)
        {
            tp =  TweenPosition.Begin(infoBar, 0.25f, new Vector3(-40, -191f));
        }
        yield return new WaitForSeconds(3.5f);
        if (tp != null)
        {
            tp.PlayReverse();
            // Destroying the tween after it reverses lets the next tap create a fresh one.
            tp.SetOnFinished(delegate()
            {
                DestroyTP(tp);
            });
        }
    }

    public void hideUnlockInfo()
    {
        // An x of -40 is the shown position set by showUnlockInfo, so the bar is pulled back only
        // when it is currently visible.
        if (infoBar.transform.localPosition.x == -40)
        {
            TweenPosition tp = infoBar.GetComponent<TweenPosition>();
            tp.PlayReverse();
            tp.SetOnFinished(delegate()
            {
                DestroyTP(tp);
            });
        }
    }

    private void DestroyTP(TweenPosition tp)
    {
        Destroy(tp);
    }

    void OnDestroy()
    {
        CardDeckInterface.OnMoveCards -= hideUnlockInfo;
    }
}
