/*
 * Plays a DOTween position sequence on a target transform, built once from a config of offsets
 * added to the target's local position. Awake, or the first Play, captures that position and
 * builds the sequence. Play snaps to the first key and replays from the start, while Stop and
 * OnDisable rewind and put the target back. UIAnimationStateConfig also uses the static builder.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Core.UISystem
{
    public class PositionAnimation : TweenAnimation
    {
        public Transform AnimationTarget;
        public PositionAnimationConfig PositionConfig;

        [HideInInspector]
        public Vector3 OriginalPosition;

        [HideInInspector]
        public Vector3 StartPosition;

        /// <summary>
        /// Makes sure the original position is captured only once, before any tween has moved the
        /// target.
        /// </summary>
        private bool Initialized = false;

        private void Awake()
        {
            Initialize();
        }

        public override void Play()
        {
            Initialize();
            // Placing the target at StartPosition before rewinding puts it at the first key right
            // away, even if the first tween has a duration.
            AnimationTarget.localPosition = StartPosition;
            AnimationSequence.Rewind();
            AnimationSequence.Play();
        }

        public override void Stop()
        {
            AnimationSequence.Pause();
            AnimationSequence.Rewind();
            AnimationTarget.localPosition = OriginalPosition;
        }

        /// <summary>
        /// Needs at least one key, because the first key's offset is read directly.
        /// </summary>
        private void Initialize()
        {
            if (!Initialized)
            {
                AnimationSequence = DOTween.Sequence();
                OriginalPosition = AnimationTarget.localPosition;
                // StartPosition adds the first key's offset, as the tweens add TargetPosition; with
                // original (10,5,0) and first key (1,0,0), the start is (11,5,0) and the tween
                // goes to (11,5,0).
                StartPosition = OriginalPosition + PositionConfig.AnimationSequence.SequenceKeys[0].TargetPosition;
                AnimationSequence = PositionAnimation.InitializeTween(PositionConfig.AnimationSequence, AnimationTarget, OriginalPosition);
                Initialized = true;
            }
        }

        /// <summary>
        /// Appends one absolute move per key, to originalPosition plus that key's offset. For
        /// example, original (0,0,0) with keys (0,10,0) then (5,10,0) moves up and then right.
        /// Auto-kill is turned off so the sequence can be rewound and replayed.
        /// </summary>
        public static Sequence InitializeTween(PositionAnimationSequence seq, Transform target, Vector3 originalPosition)
        {
            Sequence tween = DOTween.Sequence();

            // With no keys, an empty sequence is returned.
            if (seq.SequenceKeys.Length > 0)
            {
                for (int i = 0; i < seq.SequenceKeys.Length; i++)
                {
                    PositionAnimationData frameTwo = seq.SequenceKeys[i];

                    Tweener animationTween = target.DOLocalMove(originalPosition + frameTwo.TargetPosition, frameTwo.Duration);
                    animationTween.SetEase(frameTwo.PositionCurve);
                    animationTween.SetRelative(false);
                    animationTween.SetAutoKill(false);
                    SetLooping(animationTween, seq.Motion);
                    tween.Append(animationTween);
                }

                tween.SetAutoKill(false);
            }

            return tween;
        }

        private void OnDisable()
        {
            Stop();
        }
    }

    [Serializable]
    public class PositionAnimationData : AnimationKeyFrameData
    {
        public Vector3 TargetPosition = Vector3.zero;
        public AnimationCurve PositionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// Blends from TargetPosition toward the argument with an unclamped curve weight: weight 0
        /// gives TargetPosition and weight 1 gives the argument.
        /// </summary>
        public Vector3 EvaluatePosition(Vector3 nextScale, float percent)
        {
            return Vector3.LerpUnclamped(TargetPosition,nextScale, PositionCurve.Evaluate(percent));
        }
    }

    [Serializable]
    public class PositionAnimationSequence : AnimationSequenceData<PositionAnimationData>
    {
    }
}
