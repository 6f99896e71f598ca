/*
 * Hides win-animation effects whose sprite or particle texture is at most 2×2 pixels. It also
 * doubles the emission rate of mesh-mode particles under a mega-win window.
 */
using UnityEngine;

public class EnableInWinAnim : MonoBehaviour
{
	void Awake()
	{
		if(GetComponent<SpriteRenderer>() != null)
        {
			Sprite win_sprite = GetComponent<SpriteRenderer>().sprite;
			// Both sides must be 2 or less, so a 2×64 sprite stays active.
			if(win_sprite.rect.size.x <= 2 && win_sprite.rect.size.y <= 2)
            {
				gameObject.SetActive(false);
			}
		}
		else
        {
			// An object without a SpriteRenderer is assumed to have a ParticleSystem.
			Texture win_texture = GetComponent<ParticleSystem>().GetComponent<Renderer>().material.GetTexture("_MainTex");
			if(win_texture.height <= 2 && win_texture.width <= 2)
            {
				gameObject.SetActive(false);
			}
			else
            {
				if(((ParticleSystemRenderer)GetComponent<ParticleSystem>().GetComponent<Renderer>()).renderMode == ParticleSystemRenderMode.Mesh)
                {
					WindowBase win_wnd;
					// Looks for the window on the direct parent, otherwise on the ancestor four
					// levels up.
					if(this.transform.parent.GetComponent<WindowBase>()) win_wnd = this.transform.parent.GetComponent<WindowBase>();
					else win_wnd = this.transform.parent.parent.parent.parent.GetComponent<WindowBase>();

					if(win_wnd.GetWindowType() == EGameWindow.wnd_mega_win)
                    {
						GetComponent<ParticleSystem>().emissionRate = GetComponent<ParticleSystem>().emissionRate * 2;
					}
				}
			}
		}
	}
}
