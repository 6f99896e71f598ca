using System.Collections.Generic;

/// <summary>
/// wnd_free_spin_animation: animates the scatter cells it was given and shows the number of free
/// spins won (GameData.free_spins_count), which are added to the player's when it closes. Entries
/// that are null or not on a GameObject are passed over.
/// </summary>
public class Window_Free_Spin_Animation : WindowBase
{
    public UILabel labelCount;

    public override void Init(object init_params)
    {
        labelCount.text = GameData.free_spins_count.ToString();
        List<UIBarabanSprite> sprites = init_params as List<UIBarabanSprite>;
        if (sprites == null)
        {
            return;
        }
        foreach (UIBarabanSprite sprite in sprites)
        {
            if (sprite != null && sprite.gameObject != null)
            {
                sprite.Animate();
            }
        }
    }

    public override void OnWindowClose()
    {
        base.OnWindowClose();
        World.player.set_free_spins_count(World.player.get_free_spins_count() + GameData.free_spins_count, false);
    }
}
