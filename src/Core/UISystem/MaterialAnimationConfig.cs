/*
 * Asset that wraps one material keyframe sequence so it can be authored and shared.
 */
using UnityEngine;

namespace Core.UISystem
{
    public class MaterialAnimationConfig : ScriptableObject
    {
        public MaterialAnimationSequence AnimationSequence;
    }
}
