/*
 * Base class for screens: subclasses supply their type, music clip name and pitch. Start plays the
 * background music and reports the screen to ScreenManager as loaded, so overrides of Start need
 * to call base.Start.
 */
using UnityEngine;

public class ScreenBase : MonoBehaviour
{
    public virtual EScreen GetScreenType()
    {
        return EScreen.invalid;
    }

    public virtual void Init(object init_params) { }

    public virtual string GetBackGroungClipName()
    {
        return "game_music";
    }

    public virtual float GetBackGroungPitch()
    {
        return 1f;
    }

    public virtual void Start()
    {
        SoundManager.PlayBackgroundMusic();
        ScreenManager.ScreenIsLoaded(GetScreenType());
        
    }

    public virtual void OnBack()
	{
	}

    public virtual bool CanCloseScreen()
    {
        return true;
    }
}
