/*
 * Pairs an ordered keyframe array of one type with the motion mode that players follow when
 * stepping through it.
 */
using System;
using UnityEngine;

namespace Core.UISystem
{
    [Serializable]
    public class AnimationSequenceData<F> where F : AnimationKeyFrameData
    {
        [Tooltip("Does this tween loop or play once?")]
        public AnimationMotion Motion;

        public F[] SequenceKeys;
    }
}
