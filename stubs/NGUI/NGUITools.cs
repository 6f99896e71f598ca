// Stands in for NGUI's NGUITools helpers: adding a child object and a sprite child.
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new object under parent, at its origin with unit scale.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        GameObject go = new GameObject();
        if (parent != null)
        {
            go.transform.parent = parent.transform;
        }
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        return go;
    }

    /// <summary>A new child of go holding a UISprite that shows spriteName from atlas.</summary>
    public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
    {
        UISprite sprite = AddChild(go).AddComponent<UISprite>();
        sprite.atlas = atlas;
        sprite.spriteName = spriteName;
        return sprite;
    }

    /// <summary>The widget a tween on go drives: go's own, else the first one below it.</summary>
    internal static UIWidget WidgetOf(GameObject go)
    {
        UIWidget w = go.GetComponent<UIWidget>();
        return w != null ? w : go.GetComponentInChildren<UIWidget>();
    }
}
