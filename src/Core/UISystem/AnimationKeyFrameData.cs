/*
 * Base keyframe type shared by every animation kind, holding only how long the step lasts, in
 * seconds.
 */
using System;
using UnityEngine;

namespace Core.UISystem
{
    [Serializable]
    public class AnimationKeyFrameData
    {
        [Tooltip("How long this tween takes to reach its target value (in seconds)")]
        public float Duration = 0.1f;
    }
}
