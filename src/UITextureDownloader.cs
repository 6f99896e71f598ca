/*
 * Loads a named texture through ResourcesDownloader and shows it on this object's UITexture with a
 * newly created unlit material. On destroy it frees that material and, by default, releases the
 * cached texture.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UITextureDownloader : MonoBehaviour
{
    public string texture_name = string.Empty;
    /// <summary>
    /// Keeps the name that was actually requested, so OnDestroy releases that entry even if
    /// texture_name changes later.
    /// </summary>
    string fool_name = string.Empty;
    public bool in_theme;
    public bool use_pixel_perfect = false;
    public bool use_transition = false;
    public bool transparent = false;
    public bool unload_on_destroy = true;

    void Awake()
	{
		if(texture_name != string.Empty)
		{
		    fool_name = texture_name;
            ResourcesDownloader.Download(fool_name, EResourceType.texture, OnDownload);
		}
	}
	
	void OnDownload (object sender, System.EventArgs e)
	{
		if(sender != null)
		{
			UITexture texture = gameObject.GetComponent<UITexture>();
			if(texture != null)
			{
				// A separate material per component keeps one texture from replacing another's;
				// OnDestroy destroys it.
				texture.material = new Material(Shader.Find(transparent ? "Unlit/Transparent Colored" : "Unlit/Texture"));
				texture.material.mainTexture = (Texture2D)sender;
				if(use_pixel_perfect)
				{
					texture.MakePixelPerfect();
				}
			}
		}
		// The transition is ended whether or not the load succeeded.
		if(use_transition)
		{
			Transition.Set(false);
		}
	}

	void OnDestroy()
	{
        var sprite = gameObject.GetComponent<UITexture>();
        if (sprite != null)
        {
            DestroyImmediate(sprite.material);
        }
        if (unload_on_destroy)
        {
            ResourcesDownloader.Unload(fool_name, EResourceType.texture);
        }
	}

    internal void Download()
    {
        Awake();
    }
}
