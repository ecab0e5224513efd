/*
 * Stores a button's audio setup as a ScriptableObject asset: an AudioMixerGroup plus one ClipSet
 * for each of the highlighted, pressed, disabled and enabled states, each ClipSet pairing its
 * clips with a pitch range.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

[System.Serializable]
public class UIButtonSoundSet : ScriptableObject
{
    public AudioMixerGroup targetGroup;

    [HideInInspector]
    public AudioGroupManager.MixGroup mixGroup;
    public ClipSet highlightedClips;
    public ClipSet pressedClips;
    public ClipSet disabledClips;
    public ClipSet enabledClips;
}


[System.Serializable]
public class ClipSet
{
    public List<AudioClip> clips;
    [HideInInspector]
    public int lastUsedClip;
    /// <summary>
    /// Both bounds start at 1.0, so there is no spread until they are edited.
    /// </summary>
    public Vector2 pitchVariance = new Vector2(1.0f,1.0f);
}
