using System;
using System.Collections;
using System.IO;
using System.Linq;
using OnePF;
using UnityEngine;

public class PromoCacher : MonoBehaviour
{
    public static event Action OnPromoReady;
    private int downloadQueue;
    private string baseUrl;

    public void Cache(string baseUrl)
    {
        this.baseUrl = baseUrl;
        StartCoroutine("WebRequest");
    }

    private IEnumerator WebRequest()
    {
        string platform = string.Empty;
#if UNITY_ANDROID
        platform = "Android";
#elif UNITY_IOS
		platform = "iOS";
#endif

        string url;
        if (platform == "Android")
        {
            AndroidConfig conf = new AndroidConfig();
            url = string.Format("{0}?platform={1}&package={2}&tablet={3}&connection={4}&deviceid={5}&show_dev_apps=true", baseUrl, platform, NotificationUtils.getPackageName(), conf.isTablet(), conf.isConnected() ? conf.getNetworkTypeName() : "NOCONNECTION", conf.getEncryptedUserId("ENCRYPTION_KEY_PLACEHOLDER"));
        }
        else
        {
            url = string.Format("{0}?platform={1}&package={2}&show_dev_apps=true", baseUrl, platform, NotificationUtils.getPackageName());
        }

        WWW w = new WWW(url);
        yield return w;

        if (w.error == null)
        {
            ClearCache();
            CachePromo(w.text);
        }
        else
        {
            Destroy(gameObject);

            string[] f = Directory.GetFiles(PromoController.FullPath).Where(x => x.EndsWith(PromoController.Extension)).ToArray();
            if (f.Length > 0 && OnPromoReady != null)
                OnPromoReady();
        }

        w.Dispose();
        w = null;

        yield return 0;
    }

    private void ClearCache()
    {
        DirectoryInfo d = new DirectoryInfo(PromoController.FullPath);

        foreach (FileInfo f in d.GetFiles())
        {
            PlayerPrefs.DeleteKey(Path.GetFileName(f.ToString()));
            f.Delete();
        }
    }

    private void CachePromo(string text)
    {
        downloadQueue = 0;
        JSON j = new JSON(text);
        PromoController.promos_array = j.ToArray<JSON>("promos");
        PromoController.dev_apps_array = j.ToArray<JSON>("dev_apps");
        //Create settings
        int ad = j.ToJSON("preferences").ToInt("spin_ad");
        PlayerPrefs.SetInt(Player.AD_EVERY_SPIN, ad);

        if (PromoController.promos_array.Length + PromoController.dev_apps_array.Length <= 0)
        {

            Destroy(gameObject);
            return;
        }
        PlayerPrefs.SetInt(PromoController.HAS_NEW_APPS, 0);
        if (PromoController.promos_array.Any(js => js.ToJSON("promo").ToBoolean("new")))
        {
            PlayerPrefs.SetInt(PromoController.HAS_NEW_APPS, 1);
        }
        PlayerPrefs.SetInt(PromoController.REQUEST_SIZE_KEY, PromoController.promos_array.Length + PromoController.dev_apps_array.Length);

        int padLength = (PromoController.promos_array.Length + PromoController.dev_apps_array.Length) / 10 + 1;

        int num = 0;
        

        foreach (JSON json in PromoController.promos_array)
        {
            string logo = json.ToJSON("promo").ToString("img");
            string name = json.ToJSON("promo").ToString("name");
            string url = json.ToJSON("promo").ToString("url");
            string package = json.ToJSON("promo").ToString("package");
            string type = "promo";
            downloadQueue++;
            num++;
            StartCoroutine(CacheImage(new WWW(logo), num.ToString().PadLeft(padLength, '0') + "__" + name + PromoController.Extension, url, package, type));  
        }

        foreach (JSON json in PromoController.dev_apps_array)
        {
            string package = json.ToJSON("dev_app").ToString("package");
            if (package == NotificationUtils.getPackageName())
            {
                PlayerPrefs.SetInt(PromoController.REQUEST_SIZE_KEY, PlayerPrefs.GetInt(PromoController.REQUEST_SIZE_KEY) - 1);
                continue;
            }
            string logo = json.ToJSON("dev_app").ToString("img");
            string name = json.ToJSON("dev_app").ToString("name");
            string url = json.ToJSON("dev_app").ToString("url");
            string type = "dev_app";
            downloadQueue++;
            num++;
            StartCoroutine(CacheImage(new WWW(logo), num.ToString().PadLeft(padLength, '0') + "__" + name + PromoController.Extension, url, package, type));
        }
        SetTimer();
    }

    private IEnumerator CacheImage(WWW www, string imgName, string storeLink, string package, string type, bool isNew = false)
    {
        if (!www.url.StartsWith("http"))
        {
            WWW relative = www;
            www = new WWW("http:" + relative.url);
            relative.Dispose();
        }

        imgName = imgName.Replace(':', '-').Replace('/', '-').Replace('\\', '-');

        yield return www;

        if (www.error == null)
        {
            PlayerPrefs.SetString(imgName, storeLink + " " + isNew + " " + package + " " + type);
            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            www.LoadImageIntoTexture(texture);
            if (!Directory.Exists(PromoController.FullPath))
                Directory.CreateDirectory(PromoController.FullPath);
            File.WriteAllBytes(PromoController.FullPath + imgName, texture.EncodeToPNG());
            Destroy(texture);
        }
        www.Dispose();
        downloadQueue--;

        if (downloadQueue <= 0)
        {
            if (OnPromoReady != null)
                OnPromoReady();
            Destroy(gameObject);
        }
    }

    private void SetTimer()
    {
        PlayerPrefs.SetString(PromoController.TIMER_KEY, (DateTime.Now.AddHours(PromoController.PROMO_HOURS)).ToBinary().ToString());
    }
}
