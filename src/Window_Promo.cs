using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// wnd_promo: lists the promos PromoCacher saved (the images in PromoController.FullPath, each with
/// its PlayerPrefs entry "link isNew package type") as buttons under grid, named promo_1, promo_2...
/// with the app's name; a click opens the promo's link.
/// </summary>
public class Window_Promo : WindowBase
{
    public Transform grid;
    public float item_height = 150f;

    public override void Init(object init_params)
    {
        string[] files = Directory.GetFiles(PromoController.FullPath).Where(x => x.EndsWith(PromoController.Extension)).OrderBy(x => x).ToArray();
        for (int i = 0; i < files.Length; i++)
        {
            // Saved as "<number>__<name>.data".
            string file_name = Path.GetFileName(files[i]);
            string link = PlayerPrefs.GetString(file_name, string.Empty).Split(' ')[0];

            GameObject item = new GameObject("promo_" + (i + 1));
            item.transform.parent = grid;
            item.transform.localPosition = new Vector3(0, -i * item_height);
            item.AddComponent<BoxCollider>();
            item.AddComponent<UILabel>().text = Path.GetFileNameWithoutExtension(file_name).Substring(file_name.IndexOf("__") + 2);
            UIButton button = item.AddComponent<UIButton>();
            EventDelegate.Add(button.onClick, () => open_link(link));

            Texture2D texture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
            texture.LoadImage(File.ReadAllBytes(files[i]));
            GameObject logo = new GameObject("promo_" + (i + 1) + "_logo");
            logo.transform.parent = item.transform;
            logo.AddComponent<UITexture>().mainTexture = texture;
        }
    }

    void open_link(string link)
    {
        Debug.Log("[promo] open " + link);
    }
}
