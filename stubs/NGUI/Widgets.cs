// Stands in for NGUI's widgets (UIRect, UIWidget, UILabel, UISprite, UITexture), UIPanel, UIDrawCall.Clipping,
// UIAtlas, UISpriteData and UISpriteAnimation: they hold their state and draw nothing.
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    /// <summary>One edge's anchor: the edge sits `absolute` pixels from its anchor target.</summary>
    public class AnchorPoint
    {
        public int absolute;
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
}

public class UIWidget : UIRect
{
    public Color color = Color.white;
    public int depth;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public virtual Texture mainTexture { get; set; }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    /// <summary>Sizes the widget to its content's native size (nothing to do for a plain widget).</summary>
    public virtual void MakePixelPerfect() { }

    /// <summary>Asks for a redraw; nothing is drawn here.</summary>
    public virtual void MarkAsChanged() { }
}

public class UILabel : UIWidget
{
    public enum Effect { None, Shadow, Outline, Outline8 }

    public string text = "";
    public Effect effectStyle = Effect.None;
    public Color effectColor = Color.black;
    public Font trueTypeFont;
    public int fontSize = 16;
    public bool applyGradient;
}

public class UISprite : UIWidget
{
    public UIAtlas atlas;
    public string spriteName;

    protected virtual void Awake() { }

    /// <summary>The atlas entry named spriteName, or null.</summary>
    public UISpriteData GetAtlasSprite()
    {
        if (atlas == null || atlas.spriteList == null) return null;
        foreach (UISpriteData data in atlas.spriteList)
            if (data.name == spriteName) return data;
        return null;
    }

    public override void MakePixelPerfect()
    {
        UISpriteData data = GetAtlasSprite();
        if (data != null) SetDimensions(data.width, data.height);
    }
}

public class UITexture : UIWidget
{
    Texture texture;
    public Material material;

    /// <summary>The texture set here, else the material's.</summary>
    public override Texture mainTexture
    {
        get { return texture != null ? texture : material != null ? material.mainTexture : null; }
        set { texture = value; }
    }

    public override void MakePixelPerfect()
    {
        Texture t = mainTexture;
        if (t != null) SetDimensions(t.width, t.height);
    }
}

public static class UIDrawCall
{
    public enum Clipping { None, TextureMask }
}

public class UIPanel : MonoBehaviour
{
    public delegate void OnGeometryUpdated();

    /// <summary>Raised after every frame's updates (in LateUpdate).</summary>
    public OnGeometryUpdated onGeometryUpdated;
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    /// <summary>Centre (x, y) and size (z, w) of the panel's view.</summary>
    public Vector4 baseClipRegion;
    public Texture2D clipTexture;

    public Vector2 GetViewSize()
    {
        return new Vector2(baseClipRegion.z, baseClipRegion.w);
    }

    void LateUpdate()
    {
        if (onGeometryUpdated != null) onGeometryUpdated();
    }
}

public class UISpriteData
{
    public string name = "Sprite";
    public int x, y, width, height;
}

public class UIAtlas : MonoBehaviour
{
    public Material spriteMaterial;
    public List<UISpriteData> spriteList = new List<UISpriteData>();

    public Texture texture
    {
        get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; }
    }
}

/// <summary>Plays the atlas sprites whose names start with namePrefix (in name order) on this object's UISprite.</summary>
public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix = "";
    public bool loop = true;
    public int framesPerSecond = 30;

    readonly List<string> frames = new List<string>();
    int index;
    float elapsed;
    bool playing = true;

    public void RebuildSpriteList()
    {
        frames.Clear();
        UISprite sprite = GetComponent<UISprite>();
        if (sprite == null || sprite.atlas == null || sprite.atlas.spriteList == null) return;
        foreach (UISpriteData data in sprite.atlas.spriteList)
            if (data.name.StartsWith(namePrefix ?? "", System.StringComparison.Ordinal)) frames.Add(data.name);
        frames.Sort(System.StringComparer.Ordinal);
        if (index >= frames.Count) index = 0;
    }

    public void ResetToBeginning()
    {
        playing = true;
        index = 0;
        elapsed = 0f;
        RebuildSpriteList();
        Show();
    }

    void Update()
    {
        if (frames.Count == 0) RebuildSpriteList();
        if (!playing || frames.Count == 0 || framesPerSecond <= 0) return;
        elapsed += Time.deltaTime;
        float frameTime = 1f / framesPerSecond;
        while (elapsed >= frameTime && playing)
        {
            elapsed -= frameTime;
            if (++index < frames.Count) continue;
            if (loop) index = 0;
            else
            {
                index = frames.Count - 1;
                playing = false;
            }
        }
        Show();
    }

    void Show()
    {
        UISprite sprite = GetComponent<UISprite>();
        if (sprite != null && index < frames.Count) sprite.spriteName = frames[index];
    }
}
