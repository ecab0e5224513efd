/*
 * Plays a DOTween sequence that scales a target per axis, applying keyframe vectors to the local
 * scale captured at first initialization. Play snaps to the first key and replays from the start;
 * Stop and OnDisable pause, rewind and restore the captured scale. UIAnimationStateConfig also
 * uses the static builder for state animations.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Core.UISystem
{
    public class ScaleNonUniformAnimation : TweenAnimation
    {
        public Transform AnimationTarget;
        public ScaleNonUniformAnimationConfig ScaleConfig;

        private Vector3 OriginalScale { get; set; }
        private Vector3 StartScale { get; set; }

        private bool Initialized = false;

        private void Awake()
        {
            Initialize();
        }

        public override void Play()
        {
            Initialize();
            AnimationTarget.localScale = StartScale;
            AnimationSequence.Rewind();
            AnimationSequence.Play();
        }

        /// <summary>
        /// Pausing before rewinding stops further updates, and then the captured scale is restored
        /// explicitly.
        /// </summary>
        public override void Stop()
        {
            AnimationSequence.Pause();
            AnimationSequence.Rewind();
            AnimationTarget.localScale = OriginalScale;
        }

        private void Initialize()
        {
            if (!Initialized)
            {
                AnimationSequence = DOTween.Sequence();
                OriginalScale = AnimationTarget.localScale;
                // Vector3.Scale multiplies axis by axis: original (2,1,1) with first key (1,3,0.5)
                // gives (2,3,0.5). At least one key is required.
                StartScale = Vector3.Scale(OriginalScale,ScaleConfig.AnimationSequence.SequenceKeys[0].ScaleKey);
                AnimationSequence = ScaleNonUniformAnimation.InitializeTween(ScaleConfig.AnimationSequence, AnimationTarget, OriginalScale);
                Initialized = true;
            }
        }

        /// <summary>
        /// Each key is an absolute target based on originalScale, not on the previous key, so a key
        /// of Vector3.one returns the target to its original scale.
        /// </summary>
        public static Sequence InitializeTween(ScaleNonUniformAnimationSequence seq, Transform target, Vector3 originalScale)
        {
            Sequence tween = DOTween.Sequence();

            if (seq.SequenceKeys.Length > 0)
            {
                for (int i = 0; i < seq.SequenceKeys.Length; i++)
                {
                    Tweener animationTween = target.DOScale(Vector3.Scale(originalScale, seq.SequenceKeys[i].ScaleKey),
                        seq.SequenceKeys[i].Duration);
                    animationTween.SetEase(seq.SequenceKeys[i].ScaleCurve);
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
    public class ScaleNonUniformAnimationData : AnimationKeyFrameData
    {
        public Vector3 ScaleKey = Vector3.one;
        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// Blends each axis from ScaleKey toward nextScale by the curve weight, without clamping.
        /// </summary>
        public Vector3 EvaluateScale(Vector3 nextScale, float percent)
        {
            return Vector3.LerpUnclamped(ScaleKey,nextScale, ScaleCurve.Evaluate(percent));
        }
    }

    [Serializable]
    public class ScaleNonUniformAnimationSequence : AnimationSequenceData<ScaleNonUniformAnimationData>
    {
    }
}
