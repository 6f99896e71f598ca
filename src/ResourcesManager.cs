/*
 * Acts as a scene-wide instance, set in Awake, that loads every prefab and audio clip from the
 * Bundles folders under Resources once StartLoad is called and then raises OnResourcesLoaded.
 * LoadPrefab and LoadSound search those lists by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResourcesManager : MonoBehaviour
{
    public static Action OnResourcesLoaded;

    public static ResourcesManager instance;

    AssetBundle bundle;

    public GameObject[] prefabs;
    public List<AudioClip> sounds;

    void Awake()
    {
        instance = this;
    }

    public void StartLoad()
    {
        LoadBundle();
    }

    void LoadBundle()
    {
        sounds  = new List<AudioClip>(Resources.LoadAll<AudioClip>("Bundles/Music"));
        prefabs = Resources.LoadAll<GameObject>("Bundles/prefabs");
        if(OnResourcesLoaded != null)
            OnResourcesLoaded();
    }

    public GameObject LoadPrefab(string name)
    {
        // Before StartLoad has run there is nothing to search, so null is returned.
        if (prefabs == null) return null;

        GameObject go = null;
        // A linear search returns the first prefab with a matching name, or null.
        foreach (var prefab in prefabs)
        {
            if (prefab.name == name)
            {
                go = prefab;
                break;
            }
        }
        return go;
    }

    public AudioClip LoadSound(string name)
    {
        if (sounds == null) return null;

        AudioClip ac = null;
        // Same linear search, returning the first clip with a matching name, or null.
        foreach (var sound in sounds)
        {
            if (sound.name == name)
            {
                ac = sound;
                break;
            }
        }
        return ac;
    }
}
