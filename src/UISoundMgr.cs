using UnityEngine;

/// <summary>
/// Plays one-off interface sounds, such as the purchase click, on one shared AudioSource that is
/// created on first use and kept across scene loads.
/// </summary>
public static class UISoundMgr
{
    private static AudioSource source;

    public static void PlayClip(AudioClip clip)
    {
        if (source == null)
        {
            GameObject sourceObject = new GameObject("UISoundMgr");
            Object.DontDestroyOnLoad(sourceObject);
            source = sourceObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
        }

        source.clip = clip;
        source.Play();
    }
}
