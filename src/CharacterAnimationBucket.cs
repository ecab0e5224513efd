/*
 * Editor-creatable asset that holds a list of animation clips.
 */
using UnityEngine;

[System.Serializable]
[CreateAssetMenu]
public class CharacterAnimationBucket : ScriptableObject
{
    [Header("Animation Clips")]
    public AnimationClip[] clips;
}
