/*
 * Downloads an image from a URL on a temporary object and passes the result to a callback. The
 * sender is either a Texture2D or the boolean false, so callers must check its type.
 */
using System.Collections;
using UnityEngine;

public class WebTextureDownloader : MonoBehaviour
{
    public static void Download(string img, System.EventHandler callback)
    {
        if (string.IsNullOrEmpty(img))
        {
            // An empty or null URL fails at once with false, without creating an object.
            if (callback != null) callback(false, null);
            return;
        }

        GameObject g = new GameObject("Web Downloader");
        var wtd = g.AddComponent<WebTextureDownloader>();

        wtd.StartDownload(img, callback);
    }

    public void StartDownload(string img, System.EventHandler callback)
    {
        StartCoroutine(StartDownloadImg(img, callback));
    }

    IEnumerator StartDownloadImg(string img, System.EventHandler callback)
    {
        WWW w = new WWW(img);
        yield return w;

        // A texture is used only when the request has no error; otherwise the failure path reports
        // false and logs the error.
        Texture2D texture = w.error == null ? w.texture : null;
        if (texture != null)
        {
            if (callback != null) callback(texture, null);
        }
        else
        {
            if(callback != null) callback(false, null);
            Debug.Log("Error load texture - " + w.error);
        }


		if(w != null)
		{
            w.Dispose();
		}
		
        // The helper object is removed after each download, whatever the outcome.
        DestroyObj();

        yield return 0;
    }

    void DestroyObj()
    {
        Destroy(gameObject);
    }
}
