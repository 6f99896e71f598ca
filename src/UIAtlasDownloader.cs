/*
 * Requests a named atlas from ResourcesDownloader on Awake and copies its material and sprite list
 * into the UIAtlas on this object. Sprites that already reference that atlas then draw from the
 * loaded one. On destroy it clears the material and releases the cache entry.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAtlasDownloader : MonoBehaviour
{
    public string atlas_name = string.Empty;
    public bool in_theme;
    public UIAtlas find_atlas;
    public UIAtlas replace_atlas;

    void Awake()
    {
        ResourcesDownloader.Download(atlas_name, EResourceType.atlas, OnDownload);
    }

    public void Replace()
    {
        if (find_atlas == null || replace_atlas == null) return;

        // Every UISprite in the scene that uses find_atlas is pointed at replace_atlas.
        UISprite[] sprites = (UISprite[])FindSceneObjectsOfType(typeof(UISprite));

        for (int i = 0; i < sprites.Length; i++)
        {
            if (sprites[i].atlas == find_atlas)
            {
                sprites[i].atlas = replace_atlas;
            }
        }
    }

    void OnDownload(object sender, System.EventArgs e)
    {
        // A null sender means the load failed, and the local atlas is left unchanged.
        if(sender != null)
        {
            UIAtlas def = gameObject.GetComponent<UIAtlas>();

            UIAtlas remote = (UIAtlas)sender;
            def.spriteMaterial = remote.spriteMaterial;
            def.spriteList = remote.spriteList;
        }
    }

    void OnDestroy()
    {
        UIAtlas atlas = gameObject.GetComponent<UIAtlas>();
		if(atlas != null)
		{
			atlas.spriteMaterial.mainTexture = null;
			atlas.spriteMaterial = null;
            // The release happens only when this object has a UIAtlas component.
            ResourcesDownloader.Unload(atlas_name, EResourceType.atlas);
		}
    }
}
