/*
 * Plays a DOTween sequence that scales a target uniformly, using per-key multipliers of the local
 * scale captured at first initialization. Play snaps to the first key's scale and replays from the
 * start; Stop and OnDisable pause, rewind and restore the captured scale. The static builder turns
 * each key into one absolute scale tween.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace Core.UISystem
{
    public class ScaleAnimation : TweenAnimation
    {
        public Transform AnimationTarget;
        public ScaleAnimationConfig ScaleConfig;

        private Vector3 OriginalScale { get; set; }
        private Vector3 StartScale { get; set; }

        private bool Initialized;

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
                // Uses the first key's multiplier: original (2,2,2) with ScaleKey 1.5 gives a
                // start of (3,3,3). At least one key is required.
                StartScale = OriginalScale * ScaleConfig.AnimationSequence.SequenceKeys[0].ScaleKey;
                AnimationSequence = ScaleAnimation.InitializeTween(ScaleConfig.AnimationSequence, AnimationTarget, OriginalScale);
                Initialized = true;
            }
        }

        /// <summary>
        /// Each key targets originalScale times its own ScaleKey, not the previous key's scale. So
        /// keys 1.2 then 1.0 grow the target and then return it to its original size.
        /// </summary>
        public static Sequence InitializeTween(ScaleAnimationSequence seq, Transform target, Vector3 originalScale)
        {
            Sequence tween = DOTween.Sequence();

            if (seq.SequenceKeys.Length > 0)
            {
                for (int i = 0; i < seq.SequenceKeys.Length; i++)
                {
                    Tweener animationTween = target.DOScale(originalScale * seq.SequenceKeys[i].ScaleKey, seq.SequenceKeys[i].Duration);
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
    public class ScaleAnimationData : AnimationKeyFrameData
    {
        public float ScaleKey = 1.0f;
        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        /// <summary>
        /// Blends from ScaleKey toward nextScale without clamping, so curve values above 1
        /// overshoot.
        /// </summary>
        public float EvaluateScale(float nextScale, float percent)
        {
            return Mathf.LerpUnclamped(ScaleKey, nextScale, ScaleCurve.Evaluate(percent));
        }
    }

    [Serializable]
    public class ScaleAnimationSequence : AnimationSequenceData<ScaleAnimationData>
    {
    }
}
