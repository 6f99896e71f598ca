using UnityEngine;

/// <summary>
/// A cover over the screen while something loads. Set(true) shows it, Set(false) hides it.
/// </summary>
public class Transition : MonoBehaviour
{
    static Transition instance;

    GameObject cover;

    void Awake()
    {
        instance = this;
        cover = new GameObject("transition_cover");
        cover.transform.parent = transform;
        cover.SetActive(false);
    }

    public static void Set(bool show)
    {
        if (instance != null)
        {
            instance.cover.SetActive(show);
        }
    }
}
