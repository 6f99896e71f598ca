/*
 * Holds one cache entry for ResourcesDownloader: the asset name and type, the loaded object, and
 * the callbacks waiting for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceInfo
{
    public string name = string.Empty;
    public EResourceType type;
    public List<System.EventHandler> callbacks = new List<System.EventHandler>();
    public bool in_theme = false;
    public object recource = null;

    public ResourceInfo(string name, EResourceType type, System.EventHandler callback)
    {
        this.name = name;
        this.type = type;
        callbacks.Add(callback);
    }

    /// <summary>
    /// Only atlases and textures are released here; for materials and sounds the reference is left
    /// as it is.
    /// </summary>
    public void Unload()
    {
        switch(type)
        {
            case EResourceType.atlas:
			    var atlas = (UIAtlas)recource;
				if (atlas != null)
					Resources.UnloadAsset(atlas.spriteMaterial.mainTexture);
                recource = null;
                break;
			case EResourceType.texture:
			
			    Texture2D texture = (Texture2D)recource;
				Resources.UnloadAsset(texture);
				GameObject.Destroy(texture);
			    recource = null;
                break;
        }
    }

    public void Notify()
    {
        foreach (System.EventHandler handler in callbacks)
        {
            // Handlers receive the loaded object as sender, which is null after a failed load;
            // null handlers are skipped because Download may queue a null callback.
            if (handler != null) handler(recource, null);
        }
    }
}
