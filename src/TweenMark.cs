/*
 * Scale-pulses a winning reel symbol along a shared curve while a shine sprite sweeps across it,
 * clipped to the symbol's own shape. Begin adds the component and, on first use for a game object,
 * builds a child panel whose mask texture is a copy of the sprite's pixels. It also takes the run
 * time from the curve's last key. Update advances on real time through IgnoreTimeScale and raises
 * the depth and starts the shine while the scale is at least 5% above base, undoing both when it
 * drops back. When the curve ends, the component restores pixel-perfect size and removes itself.
 */
using UnityEngine;

public class TweenMark : IgnoreTimeScale
{
    private float elapsedTime;
    private float playTime;
    AnimationCurve curve;
    Vector3 m_scale = Vector3.one;

    /// <summary>
    /// Mask textures are cached under the slot config joined with the sprite name, so each symbol's
    /// mask is built once and shared by every later pulse. Nothing in this class removes them.
    /// </summary>
    static System.Collections.Generic.Dictionary<string, Texture2D> masks = new System.Collections.Generic.Dictionary<string, Texture2D>();
    private bool isTweenPos = false;
    GameObject shine;
	void Update()
	{
        float deltaTime = UpdateRealTimeDelta();

        elapsedTime += deltaTime;
        // The scale is the base scale times the curve value; for example, a base of 1 and a curve
        // value of 1.1 gives 1.1, which is above the 1.05 threshold.
        transform.localScale = m_scale * curve.Evaluate(elapsedTime);
        if (!isTweenPos)
        {
            // Comparing the ratio to the base scale keeps the 5% threshold correct whatever scale
            // Begin was given.
            if (transform.localScale.x / m_scale.x >= 1.05f)
            {
                isTweenPos = true;
                // Depth is 1 while the symbol is enlarged and goes back to 0 when it shrinks.
                GetComponent<UIWidget>().depth = 1;
                if (shine != null)
                {
                    // The shine moves from (-100, 100) to (100, -100) over one second, along the
                    // diagonal it was rotated to.
                    TweenPosition.Begin(shine, 1, new Vector3(100, -100));
                }
            }
        }
        
        if (isTweenPos)
        {
            if (transform.localScale.x / m_scale.x < 1.05f)
            {
                isTweenPos = false;
                GetComponent<UIWidget>().depth = 0;
                if (shine != null)
                {
                    // Removing the tween and resetting the position lets the next rise above 1.05
                    // start the sweep again from the corner.
                    Destroy(shine.GetComponent<TweenPosition>());
                    shine.transform.localPosition = new Vector3(-100, 100);
                }
            }
        }

        // playTime is the largest key time on the curve, so the component removes itself once the
        // curve has been played through. UIBarabanSprite must be on the same object.
        if (elapsedTime >= playTime)
        {
            GetComponent<UIBarabanSprite>().MakePixelPerfect();
            Destroy(this);
        }
    }

    public static TweenMark Begin(GameObject go, Vector3 scale)
    {
        UISprite sprite = go.GetComponent<UISprite>();
        var m = go.AddComponent<TweenMark>();
        m.curve = SlotTweenManager.get_curve(ETweenType.elemet_win);
        m.m_scale = scale;
        Transform child;
        // Only the first call on an object builds the child. Later calls reuse the shine as the
        // first child of that child, which depends on the layout built here.
        if (go.transform.childCount == 0)
        {
            var childGo = NGUITools.AddChild(go);

            UIPanel panel = childGo.AddComponent<UIPanel>();

            panel.clipping = UIDrawCall.Clipping.TextureMask;

            UISpriteData sprData = sprite.GetAtlasSprite();
            panel.depth = -2;
            // The clip region and mask are three times the sprite in each direction. The sprite's
            // pixels are copied into the middle cell, so a 100 by 80 sprite gives a 300 by 240
            // mask with its pixels starting at (100, 80).
            panel.baseClipRegion = new Vector4(0, 0, sprData.width * 3, sprData.height * 3);

            Texture2D clipTexture;
            if (masks.ContainsKey(UISlotController.instance.config + sprite.spriteName))
            {
                clipTexture = masks[UISlotController.instance.config + sprite.spriteName];
            }
            else
            {
                // The mask starts fully clear, so the shine shows only where the sprite's own
                // alpha is.
                clipTexture = new Texture2D(sprData.width * 3, sprData.height * 3, TextureFormat.ARGB32, false);

                //заполняем маску прозрачным
                var clearColor = Color.clear;
                Color[] colors = new Color[clipTexture.width * clipTexture.height];
                for (int i = 0; i < colors.Length; i++)
                {
                    colors[i] = clearColor;
                }
                clipTexture.SetPixels(colors);

                var atlas = sprite.atlas;
                // Atlas sprite coordinates count y from the top, while GetPixels counts from the
                // bottom, so the read uses the atlas height minus y minus the sprite height.
                // GetPixels also needs a readable texture.
                Texture2D textureAtlas = atlas.texture as Texture2D;

                // Get texture data

                Color[] pixels = textureAtlas.GetPixels(sprData.x, textureAtlas.height - sprData.y - sprData.height, sprData.width, sprData.height);

                //заполняем маску из текстуры атласа для спрайта
                clipTexture.SetPixels(sprData.width, sprData.height, sprData.width, sprData.height, pixels);
                
                // Apply uploads the pixels set above, and only then is the texture usable as a
                // clip mask.
                clipTexture.Apply();
                masks.Add(UISlotController.instance.config + sprite.spriteName, clipTexture);
            }

            panel.clipTexture = clipTexture;

            //создаем блик
            var shine = NGUITools.AddSprite(childGo, World.GameAtlas, "shine");
            shine.SetDimensions(133, 282);
            child = shine.transform;
            child.localPosition = new Vector3(-100, 100);
        }
        else
        {
            child = go.transform.GetChild(0).GetChild(0);
        }

        // A -45 degree tilt lines the shine up with its diagonal path.
        child.localRotation = Quaternion.Euler(0, 0, -45);
        m.shine = child.gameObject;

        //определяем время анимации
        foreach (var key in m.curve.keys)
        {
            if (key.time > m.playTime)
            {
                m.playTime = key.time;
            }
        }
        return m;
    }
}
