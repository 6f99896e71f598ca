using UnityEngine;

/// <summary>
/// wnd_big_win: shows the game's win art (a Sprite) on winImage, which stays hidden without one.
/// </summary>
public class Window_Big_Win : WindowBase
{
    public SpriteRenderer winImage;

    public override EGameWindow GetWindowType()
    {
        return EGameWindow.wnd_big_win;
    }

    public override void Init(object init_params)
    {
        Sprite sprite = init_params as Sprite;
        if (sprite != null)
        {
            winImage.sprite = sprite;
        }
        winImage.gameObject.SetActive(sprite != null);
    }
}
