/*
 * Assigns a named sprite from a cached atlas to this object's UISprite once ResourcesDownloader
 * delivers the atlas.
 */
using UnityEngine;

public class UICachedAtlasDownloader : MonoBehaviour
{
	public string atlas_name = string.Empty;
	public string sprite_name = string.Empty;
    public bool use_pixel_perfect = false;

    void Awake()
	{
		// Nothing is requested unless both the atlas and sprite names are set.
		if((atlas_name != string.Empty)&&(sprite_name != string.Empty))
		{
            ResourcesDownloader.Download(atlas_name, EResourceType.atlas, OnDownload);
		}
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
                if (use_pixel_perfect) sprite.MakePixelPerfect();

                if (sprite.GetComponent<UISpriteAnimation>() != null)
                {
                    // The animation's sprite list is rebuilt so it uses frames from the newly
                    // assigned atlas.
                    sprite.GetComponent<UISpriteAnimation>().RebuildSpriteList();
                }
			}
		}
	}

    internal void Download()
    {
        // Reruns the request, for example after the names have been changed.
        Awake();
    }
}
