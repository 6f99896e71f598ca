/*
 * Holds one mark animation's settings read from JSON and attaches an atlas to it in one of two
 * ways. DownloadAtlas asks ResourcesDownloader for the atlas, and the callback keeps the result
 * only if its name matches atlas_name. SetAtlas instead takes one of three atlases already held by
 * UISlotController and sets a vertical shift.
 */
using OnePF;
using UnityEngine;

public class AnimationInfo
{
    public int id;
    public string sprite = string.Empty;
    public string atlas_name = string.Empty;
    public string prefix = string.Empty;
    public UIAtlas atlas;
    public float dy;

	public AnimationInfo(JSON json)
	{
		id = json.ToInt("id");
		sprite = json.ToString("sprite");
		atlas_name = json.ToString("atlas");
        prefix = json.ToString("prefix");
	}

	public void DownloadAtlas()
	{
        // An empty atlas name means there is nothing to download, so no request is made.
        if (atlas_name != string.Empty)
            ResourcesDownloader.Download(atlas_name, EResourceType.atlas, OnAtlasDownloaded);
	}

    private void OnAtlasDownloaded(object sender, System.EventArgs e)
    {
        if (!(sender is UIAtlas))
            return;

        // Only an atlas whose name matches is kept; any other atlas leaves the field unchanged.
        if (((UIAtlas)sender).name == atlas_name)
        {
            atlas = (UIAtlas)sender;
        }
    }

    public void SetAtlas()
    {
        // Any name other than these three leaves both atlas and dy unchanged. Each of the three
        // cases gives the same shift, 49 plus the configured extra label shift, so a shift of "10"
        // gives 59.
        switch (atlas_name)
        {
            case "AnimBonusAtlas":
                atlas = UISlotController.instance.bonusAtlas;
                dy = float.Parse(GameConfData.Instance.m_ExtraLabelShift) + 49.0f;
                break;
            case "AnimScatterAtlas":
                atlas = UISlotController.instance.scatAtlas;
                dy = float.Parse(GameConfData.Instance.m_ExtraLabelShift) + 49.0f;
                break;
            case "AnimWildAtlas":
                atlas = UISlotController.instance.wildAtlas;
                dy = float.Parse(GameConfData.Instance.m_ExtraLabelShift) + 49.0f;
                break;
        }
    }
}
