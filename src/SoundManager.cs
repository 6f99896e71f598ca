using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of ResourcesManager.instance.sounds by name. Short effects are one-shots; a long
/// effect keeps its own source until StopFX or StopLongFX. The background music follows the current
/// screen's clip and pitch.
/// </summary>
public class SoundManager : MonoBehaviour
{
    static SoundManager instance;

    AudioSource music;
    AudioSource fx;
    Dictionary<string, AudioSource> long_fx = new Dictionary<string, AudioSource>();

    void Awake()
    {
        instance = this;
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
        fx = gameObject.AddComponent<AudioSource>();
    }

    static AudioClip get_clip(string name)
    {
        if (instance == null || ResourcesManager.instance == null)
        {
            return null;
        }
        return ResourcesManager.instance.LoadSound(name);
    }

    /// <summary>
    /// is_long keeps the effect until it is stopped; loop above 0 repeats it meanwhile.
    /// </summary>
    public static void PlayFX(string name, bool is_long = false, int loop = 0)
    {
        AudioClip clip = get_clip(name);
        if (clip == null)
        {
            return;
        }
        if (!is_long)
        {
            instance.fx.PlayOneShot(clip);
            return;
        }
        AudioSource source;
        if (!instance.long_fx.TryGetValue(name, out source))
        {
            source = instance.gameObject.AddComponent<AudioSource>();
            instance.long_fx.Add(name, source);
        }
        source.clip = clip;
        source.loop = loop > 0;
        source.Play();
    }

    public static void StopFX(string name)
    {
        AudioSource source;
        if (instance != null && instance.long_fx.TryGetValue(name, out source))
        {
            source.Stop();
        }
    }

    public static void StopLongFX()
    {
        if (instance == null)
        {
            return;
        }
        foreach (AudioSource source in instance.long_fx.Values)
        {
            source.Stop();
        }
    }

    public static void PlayBackgroundMusic()
    {
        ScreenBase screen = ScreenManager.current_screen;
        if (screen != null)
        {
            PlayBgMusic(screen.GetBackGroungClipName(), screen.GetBackGroungPitch());
        }
    }

    /// <summary>
    /// When the same clip already plays only its pitch changes.
    /// </summary>
    public static void PlayBgMusic(string name, float pitch)
    {
        AudioClip clip = get_clip(name);
        if (clip == null)
        {
            return;
        }
        AudioSource music = instance.music;
        music.pitch = pitch;
        if (music.clip == clip && music.isPlaying)
        {
            return;
        }
        music.clip = clip;
        music.Play();
    }

    public static void StopBgMusic()
    {
        if (instance != null)
        {
            instance.music.Stop();
        }
    }
}
