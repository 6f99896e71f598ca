/*
 * Describes one reel symbol parsed from JSON: its type, wild multiplier, optional animation and
 * payout ratio. It links the symbol to its atlases either by download or from UISlotController.
 */
using OnePF;
using UnityEngine;

[System.Serializable]
public class MarkInfo
{
    public byte id;
    public string spriteName = string.Empty;
	public string atlas_name = string.Empty;
    public UIAtlas spriteAtlas;
    public AnimationInfo animationInfo;
    public RationInfo rationInfo;
    public byte multiple = 1;

    public EExtraMarkType markType;

    private System.Action OnEndInit;


    public MarkInfo(JSON json)
    {
        id = (byte)json.ToInt("id");
        spriteName = json.ToString("name");
        atlas_name = json.ToString("atlas");
        if (json.fields.ContainsKey("extra")) 
            markType = (EExtraMarkType)System.Enum.Parse(typeof(EExtraMarkType), json.ToString("extra"), true);
        if (json.fields.ContainsKey("multiple"))
            multiple = (byte)json.ToInt("multiple");
    }

    public bool have_animation
    {
        get
        {
            return animationInfo != null;
        }
    }

    public bool CanInsert()
    {
        if (Random.Range(0f, 1f) <= 0)
            return true;
        return false;
    }

    /// <summary>
    /// Stores the callback. OnAtlasDownloaded calls it after every download notification, whether
    /// or not the atlas matched.
    /// </summary>
    public void DownloadAtlas(System.Action OnEndInit)
    {
        this.OnEndInit = OnEndInit;

        ResourcesDownloader.Download(GetAtlasName(), EResourceType.atlas, OnAtlasDownloaded);
    }

    private void OnAtlasDownloaded(object sender, System.EventArgs e)
    {
        if (sender is UIAtlas)
        {
            if (((UIAtlas)sender).name == this.GetAtlasName())
            {
                spriteAtlas = (UIAtlas)sender;
            }
            // The animation's atlas request is sent after any UIAtlas notification, matching or
            // not.
            if (this.have_animation)
            {
                animationInfo.DownloadAtlas();
            }
        }

        if (this.OnEndInit != null)
            this.OnEndInit();
    }

    private string GetAtlasName()
    {
        return atlas_name;
    }

    public void SetAtlas()
    {
        // All marks share the controller's marks atlas, while the animation picks its own atlas by
        // name.
        spriteAtlas = UISlotController.instance.marksAtlas;
        if (have_animation)
        {
            animationInfo.SetAtlas();
        }
    }
}
