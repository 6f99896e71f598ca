/*
 * Loads textures, materials, atlases and sounds by name and shares them through a static cache
 * keyed by name. Download first tries the built-in Resources folders synchronously. If that fails
 * it spawns a temporary object whose coroutine fetches an asset bundle. Requests that arrive while
 * a load is in flight have their callbacks queued on the same entry and are notified together.
 * Unload releases the asset and drops the entry so a later request loads it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ResourcesDownloader : MonoBehaviour
{
    private static Dictionary<string, ResourceInfo> cache = new Dictionary<string, ResourceInfo>();

    public static object GetFromCache(string res_name)
    {
        if (cache.ContainsKey(res_name))
            return cache[res_name].recource;
        else return null;
    }

    public static void Download(string res_name, EResourceType res_type, System.EventHandler callback)
    {
        // An empty name returns without calling the callback.
        if (res_name == string.Empty) return;

        if (cache.ContainsKey(res_name))
        {
            if (cache[res_name].recource != null)
            {
                if (callback != null) callback(cache[res_name].recource, null);
            }
            else
            {
                // An entry with no resource is still loading, so the callback waits for that
                // load's Notify.
                cache[res_name].callbacks.Add(callback);
            }
            return;
        }

        ResourceInfo resInfo = new ResourceInfo(res_name, res_type, callback);
        // The entry is added before loading starts, so a repeat request during the bundle download
        // queues its callback instead of starting a second load.
        cache.Add(res_name, resInfo);

        DownloadFromResources(resInfo);

        if (resInfo.recource == null)
        {
            GameObject g = new GameObject(res_name + "Res Downloader");
            ResourcesDownloader rd = g.AddComponent<ResourcesDownloader>();
            rd.StartDownload(resInfo);
        }
    }

    internal static void DownloadFromResources(ResourceInfo resInfo)
    {
		switch(resInfo.type)
		{
		case EResourceType.texture:
			resInfo.recource = Resources.Load(resInfo.name,typeof(Texture2D)) as Texture2D;
			break;
		case EResourceType.material:
			resInfo.recource = Resources.Load(resInfo.name,typeof(Material)) as Material;
			break;
		case EResourceType.atlas:
			// Atlases and sounds are looked up in the Atlases/ and Music/ subfolders, while
			// textures and materials use the name as given.
			resInfo.recource = Resources.Load("Atlases/"+resInfo.name,typeof(UIAtlas)) as UIAtlas;
			break;
        case EResourceType.sound:
			resInfo.recource = Resources.Load("Music/"+resInfo.name,typeof(AudioClip)) as AudioClip;
			break;
		}
		if (resInfo.recource != null)
			resInfo.Notify();

    }

    public void StartDownload(ResourceInfo resInfo)
    {
        StartCoroutine(LoadResource(resInfo));
    }

    IEnumerator LoadResource(ResourceInfo resInfo)
    {
        string path = Utils.GetPath(resInfo.name);

        WWW w = new WWW(path);

        yield return w;

        // Unload(false) below releases the bundle but keeps the assets already loaded from it, so
        // the cached reference stays usable.
        if (w.error == null && w.assetBundle != null)
        {
            switch (resInfo.type)
            {
                case EResourceType.texture:
                    resInfo.recource = w.assetBundle.LoadAsset(resInfo.name, typeof(Texture2D)) as Texture2D;
                    break;
                case EResourceType.material:
                    resInfo.recource = w.assetBundle.LoadAsset(resInfo.name, typeof(Material)) as Material;
                    break;
				case EResourceType.atlas:
					resInfo.recource = w.assetBundle.LoadAsset(resInfo.name, typeof(UIAtlas)) as UIAtlas;
                    break;
                case EResourceType.sound:
					resInfo.recource = w.assetBundle.LoadAsset(resInfo.name, typeof(AudioClip)) as AudioClip;
                    break;
            }
            resInfo.Notify();
            w.assetBundle.Unload(false);
        }
        else
        {
            Debug.Log("Error load bundle - " + w.error + "  " + resInfo.type);
            // A failed entry is removed so a later Download retries; the queued callbacks are
            // still notified, with a null sender.
            cache.Remove(resInfo.name);
            resInfo.Notify();
        }

		if(w != null)
		{
            w.Dispose();
		}

        // The class also runs in edit mode, where Destroy is not allowed, hence DestroyImmediate
        // there.
        if (Application.isPlaying)
            Destroy(gameObject);
        else
            DestroyImmediate(gameObject);

        yield return 0;
    }
	
	
	public static void Unload(string res_name, EResourceType res_type)
	{
        if (cache.ContainsKey(res_name))
        {
            cache[res_name].Unload();
            cache[res_name] = null;
            cache.Remove(res_name);
			// After the entry is dropped, this frees any assets that are no longer referenced.
			Resources.UnloadUnusedAssets();
        }
	}
}
