/*
 * Downloads each game's asset files and the lobby music into the device storage folder. For one
 * game number, a DownloadTask component walks the names list and skips files already on disk. It
 * requests each remaining file's metadata, one coroutine at a time, to total the sizes and build
 * the download URLs. downloadAssets then fetches each URL, writes the bytes off the main thread
 * and moves the progress bar. Tasks sit in DownloadTasks by game number from start until they
 * finish or are cancelled. Start also fetches music tracks 2 to 7 once and loads them as audio
 * clips for the lobby.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CielaSpike;
using OnePF;
using UnityEngine;
using UnityEngine.Events;

public class AssetsDownloader : MonoBehaviour
{
    /// <summary>
    /// Download URL template: {0} is the object name from the metadata and {1} its download token.
    /// </summary>
    private static readonly string baseDownloadUrl = "https://firebasestorage.googleapis.com/v0/b/example-slots.appspot.com/o/{0}?alt=media&token={1}";
    /// <summary>
    /// Metadata URL template: {0} is the game number and {1} the file name, joined by an
    /// underscore.
    /// </summary>
    private static readonly string baseMetadataUrl = "https://firebasestorage.googleapis.com/v0/b/example-slots.appspot.com/o/{0}_{1}";
    /// <summary>
    /// Set in Awake. The static Download methods add their task components to this object, so Awake
    /// must have run before they are called.
    /// </summary>
    private static AssetsDownloader instance;
    /// <summary>
    /// Files fetched for every game, in this order. While the metadata requests run, count +
    /// countContinue indexes into this array.
    /// </summary>
    private static readonly string[] names = {
        "AnimBonusAtlas.png", "AnimScatterAtlas.png", "AnimWildAtlas.png",
        "game_panel.png", "game_panel_1.png", "game_panel_2.png", "game_pole.png",
        "game_pole_FG.png", "MarksAtlas.png", "WinAnim_UPZOOM_Image.png",
        "GameMusic.mp3", "Big_Win.mp3", "Lose_Double.mp3", "Win_Double.mp3",
        "Mega_Win.mp3", "Win.mp3"
    };

    /// <summary>
    /// One download of one game's assets. It is added as a component to the downloader's object and
    /// destroys itself when it finishes or is cancelled.
    /// </summary>
    public class DownloadTask : MonoBehaviour
    {
        public UISlider progressBar;
        public GameObject downloadSprite;
        /// <summary>
        /// Fraction of the total megabytes downloaded so far, starting at 0.
        /// </summary>
        public float progressVal;
        public int num;

        /// <summary>
        /// Sum in megabytes of the sizes reported by metadata for the files still to fetch.
        /// </summary>
        private float fullSize;
        private float downloadedSize;
        /// <summary>
        /// Maps each download URL to its local file name. It is filled during the metadata phase
        /// and walked by downloadAssets.
        /// </summary>
        private Dictionary<string, string> urls = new Dictionary<string, string>();
        private Dictionary<string, string> namesByTransactionId = new Dictionary<string, string>();
        private string FullPath;
        /// <summary>
        /// In the metadata phase, count is the position in names; in the download phase, it is the
        /// number of URLs reached. countContinue is how many names were skipped because their files
        /// already exist.
        /// </summary>
        private int count;
        private int countContinue;

        public void Init(GameObject downloadSprite, UISlider progressBar, int num)
        {
            this.downloadSprite = downloadSprite;
            this.num = num;
            this.progressBar = progressBar;
            string canonicalPath = AndroidConfig.GetCanonicalPath();
            // Per-game folder, for example game 3 gives <storage path>/game3/. The trailing
            // separator lets file names be appended directly.
            FullPath = canonicalPath + Path.DirectorySeparatorChar + "game" + num + Path.DirectorySeparatorChar;
            fullSize = 0f;
            downloadedSize = 0f;
        }

        /// <summary>
        /// Puts the UI back in its download state and unregisters the task. Removing it from
        /// DownloadTasks lets a later Download call for the same number add a new task, since
        /// Dictionary.Add throws on a duplicate key.
        /// </summary>
        public void OnCancel()
        {
            count = 0;
            if (downloadSprite != null)
                downloadSprite.GetComponent<UIButton>().normalSprite = "download";
            if (progressBar != null)
            {
                progressBar.foregroundWidget.gameObject.SetActive(false);
                progressBar.gameObject.SetActive(false);
            }
            DownloadTasks.Remove(num);
            Destroy(this);
        }

        public void StartDownload()
        {
            // Starts the metadata phase at the first name; GetMetadata then chains itself until
            // every name is handled.
            count = 0;
            var metadataUrl = string.Format(baseMetadataUrl, num, names[count]);
            StartCoroutine(GetMetadata(metadataUrl));
        }

        public IEnumerator GetMetadata(string metadataUrl)
        {
            // Files are saved with .webp in place of .png, so an existing .webp counts as done.
            // For example, if the first two files exist, countContinue becomes 2 and the request
            // goes to names[2].
            while (File.Exists(FullPath + names[count + countContinue].Replace(".png", ".webp")))
            {
                countContinue++;
                // Every remaining name is already on disk, so the task finishes as if completed
                // without sending any request.
                if (countContinue == names.Length)
                {
                    count = 0;
                    if (downloadSprite != null)
                        downloadSprite.SetActive(false);
                    if (progressBar != null)
                    {
                        progressBar.foregroundWidget.gameObject.SetActive(false);
                        progressBar.gameObject.SetActive(false);
                    }
                    World.SetBool("finish_download_" + num, true);
                    DownloadTasks.Remove(num);
                    Destroy(this);
                    yield break;
                }
                // The URL passed in was for the file just skipped.
                metadataUrl = string.Format(baseMetadataUrl, num, names[count + countContinue]);
            }

            WWW www = new WWW(metadataUrl);
            yield return www;
            if (www.error != null)
            {
                // With no network, the connection-lost window offers OnCancel and a retry of this
                // same metadata URL. Other errors are logged and show the error window, whose
                // action cancels.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    WindowManager.show_window(EGameWindow.wnd_connection_lost, new object[] { null,
                        (UnityAction) delegate { OnCancel(); },
                        null,
                        (UnityAction) delegate { StartCoroutine(GetMetadata(metadataUrl)); }, null });
                }
                else
                {
                    Debug.LogError(www.error);
                    WindowManager.show_window(EGameWindow.wnd_error, (UnityAction) delegate { OnCancel(); });
                }
                yield break;
            }

            JSON jsonMetaData = new JSON(www.text);
            // Metadata sizes are in bytes and are summed in megabytes, so 2097152 bytes adds 2.
            fullSize += int.Parse(jsonMetaData.ToString("size")) / 1024f / 1024f;
            // Substring(2) drops the first two characters of the object name, for example
            // "3_Win.mp3" gives "Win.mp3", which is the local file name.
            urls.Add(string.Format(baseDownloadUrl, jsonMetaData.ToString("name"), jsonMetaData.ToString("downloadTokens")), jsonMetaData.ToString("name").Substring(2));

            // After the last name the download phase starts. The folder is created first because
            // File.WriteAllBytes does not create directories.
            if (count + countContinue == names.Length - 1)
            {
                count = 0;
                if (!Directory.Exists(FullPath))
                    Directory.CreateDirectory(FullPath);
                this.StartCoroutineAsync(downloadAssets());
                yield break;
            }
            // Otherwise the next name is requested in a new coroutine, and this one ends.
            count++;
            metadataUrl = string.Format(baseMetadataUrl, num, names[count + countContinue]);
            StartCoroutine(GetMetadata(metadataUrl));
        }

        public IEnumerator downloadAssets()
        {
            // The requests below need the main thread.
            yield return Ninja.JumpToUnity;
            foreach (var url in urls)
            {
                // count is raised before the request, so it equals the number of URLs reached,
                // this one included.
                count++;
                WWW www = new WWW(url.Key);
                yield return www;
                if (www.error != null)
                {
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        // Removes every URL enumerated before the failed one, since those files
                        // are already written, so a retry starts at the failed URL.
                        List<string> removeKeys = new List<string>();
                        foreach (var newItem in urls)
                            if (newItem.Key != url.Key)
                                removeKeys.Add(newItem.Key);
                            else
                                break;
                        foreach (var keyForRemove in removeKeys)
                            urls.Remove(keyForRemove);
                        // The retry runs over the remaining URLs only, so the count starts again.
                        count = 0;
                        WindowManager.show_window(EGameWindow.wnd_connection_lost, new object[] { null,
                            (UnityAction) delegate {
                                OnCancel();
                            },
                            null,
                            (UnityAction) delegate { StartCoroutine(downloadAssets()); }, null });
                    }
                    else
                    {
                        Debug.LogError(www.error);
                        WindowManager.show_window(EGameWindow.wnd_error, (UnityAction) delegate {
                            OnCancel();
                        });
                    }
                    yield break;
                }
                else
                {
                    // Progress uses the megabyte sums, so 3 MB of 12 MB gives 0.25.
                    downloadedSize += www.bytesDownloaded / 1024f / 1024f;
                    progressVal = downloadedSize / fullSize;
                    if (progressBar != null)
                        progressBar.value = progressVal;
                    var bytes = www.bytes;
                    var fileSize = bytes.Length;
                    // The file is written on the background thread. The task then waits until the
                    // file exists at its full length before going back to the main thread.
                    yield return Ninja.JumpBack;
                    File.WriteAllBytes(FullPath + url.Value.Replace(".png", ".webp"), bytes);
                    yield return new WaitUntil(() => File.Exists(FullPath + url.Value.Replace(".png", ".webp")) && new FileInfo(FullPath + url.Value.Replace(".png", ".webp")).Length == fileSize);
                    yield return Ninja.JumpToUnity;

                    // Once every URL is handled, the UI is reset, the game is marked as downloaded
                    // in World and the task is unregistered.
                    if (urls.Count == count)
                    {
                        count = 0;
                        if (downloadSprite != null)
                            downloadSprite.SetActive(false);
                        if (progressBar != null)
                        {
                            progressBar.foregroundWidget.gameObject.SetActive(false);
                            progressBar.gameObject.SetActive(false);
                        }
                        World.SetBool("finish_download_" + num, true);
                        DownloadTasks.Remove(num);
                        // If the new-game window is open, it is closed. The lobby and then this
                        // game's slots screen are loaded, waiting for each load to finish, so the
                        // game opens straight away.
                        if (WindowManager.current_window != null && WindowManager.current_window.windowBase is Window_Open_New_Game)
                        {
                            WindowManager.current_window.hide();
                            yield return new WaitUntil(() => WindowManager.current_window == null || WindowManager.current_window.windowBase == null);
                            UISpinButton.AutoMode = false;
                            ScreenManager.load_screen(EScreen.lobby, false, true);
                            yield return new WaitUntil(() => ScreenManager.IsLoaded);
                            ScreenManager.load_screen(EScreen.slots, num, true);
                            yield return new WaitUntil(() => ScreenManager.IsLoaded);
                        }
                        Destroy(this);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Running tasks by game number. Each Download overload adds an entry, and finishing or
    /// cancelling removes it.
    /// </summary>
    public static Dictionary<int, DownloadTask> DownloadTasks = new Dictionary<int, DownloadTask>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Track i uses the token at index i - 2 in musicDownloadTokens, and each track runs as its
        // own async coroutine.
        for (int i = 2; i <= 7; i++)
        {
            this.StartCoroutineAsync(downloadMusic(string.Format(baseDownloadUrl, i + ".mp3", musicDownloadTokens[i - 2]), i + ".mp3"));
        }
    }

    private class MetaData
    {
        public MetaData()
        { }
        public string downloadToken { get; set; }
        public int Size { get; set; }
    }


    private static readonly string[] musicDownloadTokens =
    {
        "MUSIC_DOWNLOAD_TOKEN_1",
        "MUSIC_DOWNLOAD_TOKEN_2",
        "MUSIC_DOWNLOAD_TOKEN_3",
        "MUSIC_DOWNLOAD_TOKEN_4",
        "MUSIC_DOWNLOAD_TOKEN_5",
        "MUSIC_DOWNLOAD_TOKEN_6"
    };

    public IEnumerator downloadMusic(string url, string musicName)
    {
        yield return Ninja.JumpToUnity;
        string path = AndroidConfig.GetCanonicalPath();
        string FullPath = path + Path.DirectorySeparatorChar + "music" + Path.DirectorySeparatorChar;
        if (!Directory.Exists(FullPath))
            Directory.CreateDirectory(FullPath);
        // The clip name is the file name without its extension, so "4.mp3" gives "4".
        string soundName = musicName.Remove(musicName.IndexOf('.'));
        WWW www;
        // A file already on disk is not fetched again; either way the clip is then loaded from the
        // local file.
        if (!File.Exists(FullPath + musicName))
        {
            www = new WWW(url);
            yield return www;
            // A failed download ends quietly, so that track is simply left out of LobbySounds.
            if (www.error != null)
                yield break;
            var bytes = www.bytes;
            var fileSize = bytes.Length;
            yield return Ninja.JumpBack;
            File.WriteAllBytes(FullPath + musicName, bytes);
            yield return new WaitUntil(() => File.Exists(FullPath + musicName) && new FileInfo(FullPath + musicName).Length == fileSize);
            yield return Ninja.JumpToUnity;
        }
        www = new WWW("file:///" + FullPath + musicName);
        yield return www;
        // Loads a streamed 2D clip. The wait below ends on either success or failure, and a failed
        // clip is not added.
        AudioClip myAudioClip = www.GetAudioClip(false, true);
        yield return new WaitUntil(() => myAudioClip.loadState == AudioDataLoadState.Loaded || myAudioClip.loadState == AudioDataLoadState.Failed);
        if (myAudioClip.loadState == AudioDataLoadState.Failed)
            yield break;
        myAudioClip.name = soundName;
        ResourcesManager.instance.sounds.Add(myAudioClip);
        // LobbySounds starts with "1", so the lobby picks from track 1 plus each track loaded
        // here.
        LobbySounds.Add(soundName);
    }

    /// <summary>
    /// Each overload adds a task component, registers it under the game number and starts it. A
    /// number already in DownloadTasks makes Add throw before the download begins.
    /// </summary>
    public static void Download(PromoItem item)
    {
        var downloadTask = instance.gameObject.AddComponent<AssetsDownloader.DownloadTask>();
        downloadTask.Init(item.downloadSprite, item.progressBar, item.num);
        DownloadTasks.Add(item.num, downloadTask);
        downloadTask.StartDownload();
    }
    public static void Download(int num, UISlider progressBar)
    {
        var downloadTask = instance.gameObject.AddComponent<AssetsDownloader.DownloadTask>();
        downloadTask.Init(null, progressBar, num);
        DownloadTasks.Add(num, downloadTask);
        downloadTask.StartDownload();
    }
    public static void Download(GameObject downloadSprite, UISlider progressBar, int num)
    {
        var downloadTask = instance.gameObject.AddComponent<AssetsDownloader.DownloadTask>();
        downloadTask.Init(downloadSprite, progressBar, num);
        DownloadTasks.Add(num, downloadTask);
        downloadTask.StartDownload();
    }
    public static bool openWindow = false;
    public static List<string> LobbySounds = new List<string>{"1"};
}
