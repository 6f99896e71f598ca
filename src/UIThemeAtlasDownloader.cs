/*
 * Assigns the delivered atlas and the configured sprite name to this object's UISprite.
 */
using UnityEngine;
using System;

public class UIThemeAtlasDownloader : MonoBehaviour
{
	public string sprite_name = string.Empty;
    public bool use_pixel_perfect = false;

    void Awake()
	{
		ResourcesDownloader.Download(string.Empty, EResourceType.atlas, OnDownload);
	}
	
	void OnDownload (object sender, System.EventArgs e)
	{
		UISprite sprite = gameObject.GetComponent<UISprite>();
		if(sprite != null)
		{
			if(sender != null)
			{
				sprite.atlas = (UIAtlas)sender;
				sprite.spriteName = sprite_name;
				if(use_pixel_perfect)
					sprite.MakePixelPerfect();
			}
		}
	}
}
