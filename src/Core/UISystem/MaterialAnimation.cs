/*
 * Animates properties of the target Image's material through a DOTween Sequence built once from a
 * MaterialAnimationConfig asset, on Awake or on the first Play. Play rewinds and plays the
 * sequence. Stop pauses and rewinds it and, when the target carries a Renderer, puts back that
 * Renderer's shared material; OnDisable calls Stop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.UISystem
{
    public class MaterialAnimation : TweenAnimation
    {
        #region Public fields

        [Validation.Required(1, "MaterialAnimation present with no assigned target", false, false)]
        public Image AnimationTarget;

        public MaterialAnimationConfig MaterialConfig;

        #endregion

        #region Private properties

        private bool Initialized = false;

        /// <summary>
        /// Null when the target has no Renderer; Stop then leaves materials untouched.
        /// </summary>
        Renderer myRenderer;

        Material OriginalMaterial;

        #endregion

        #region Unity overrides

        void Awake()
        {
            Initialize();

        }
        void OnDisable()
        {
            Stop();
        }
        #endregion

        #region Private functions

        void Initialize()
        {
            if (!Initialized)
            {
                AnimationSequence = DOTween.Sequence();
                // The tweens are bound to the material returned here at build time, so assigning
                // another material to the Image later does not retarget them.
                AnimationSequence = InitializeTween(MaterialConfig.AnimationSequence, AnimationTarget.material);
                Initialized = true;
                // Stop restores the Renderer's shared material when the target has a Renderer
                // component; an ordinary Image has none, so the lookup may give null.
                myRenderer = AnimationTarget.GetComponent<Renderer>();
                OriginalMaterial = myRenderer != null ? myRenderer.sharedMaterial : null;
            }
        }

        public override void Play()
        {
            Initialize();

            PlaySequence(AnimationSequence);
        }

        void PlaySequence(Sequence s)
        {
            // Rewind(true) returns to the start including delays, so each Play runs from the
            // beginning.
            s.Rewind(true);
            s.Play();
        }

        public override void Stop()
        {
            StopSequence(AnimationSequence);

            if (myRenderer != null)
                myRenderer.sharedMaterial = OriginalMaterial;
        }

        void StopSequence(Sequence s)
        {
            s.Pause();
            s.Rewind(true);
        }

        /// <summary>
        /// Each key becomes one tween on its materialProperty, chosen by materialAnimationType as a
        /// float, colour or vector tween; keys of any other type add nothing. Tweens are inserted
        /// at their initialDelay on a shared timeline, so keys overlap instead of running back to
        /// back. Example: key A with delay 0 and duration 1 and key B with delay 0.5 and duration 1
        /// make B start halfway through A, and the sequence lasts 1.5 seconds. With no keys an
        /// empty sequence is returned, not null.
        /// </summary>
        public static Sequence InitializeTween(MaterialAnimationSequence seq, Material mat)
        {
            Sequence tweenSequence = DOTween.Sequence();
            if (seq.SequenceKeys.Length > 0)
            {
                for (int index = 0; index < seq.SequenceKeys.Length; ++index)
                {
                    MaterialAnimationData currentData = seq.SequenceKeys[index];
                    Tweener tweener;
                    if (currentData.materialAnimationType == MaterialAnimationType.FloatAnimation)
                    {
                        tweener = mat.DOFloat(currentData.targetFloat, currentData.materialProperty, currentData.Duration);
                        tweener.SetEase(currentData.ScaleCurve);
                        tweener.SetRelative(false);
                        // Kept alive after completion so Stop and Play can rewind and reuse them.
                        tweener.SetAutoKill(false);
                        SetLooping(tweener, seq.Motion);
                        tweenSequence.Insert(currentData.initialDelay, tweener);
                    }
                    else if (currentData.materialAnimationType == MaterialAnimationType.ColorAnimation)
                    {
                        tweener = mat.DOColor(currentData.targetColor, currentData.materialProperty, currentData.Duration);
                        tweener.SetEase(currentData.ScaleCurve);
                        tweener.SetRelative(false);
                        tweener.SetAutoKill(false);
                        SetLooping(tweener, seq.Motion);
                        tweenSequence.Insert(currentData.initialDelay, tweener);
                    }
                    else if (currentData.materialAnimationType == MaterialAnimationType.VectorAnimation)
                    {
                        tweener = mat.DOVector(currentData.targetVector, currentData.materialProperty, currentData.Duration);
                        tweener.SetEase(currentData.ScaleCurve);
                        tweener.SetRelative(false);
                        tweener.SetAutoKill(false);
                        SetLooping(tweener, seq.Motion);
                        tweenSequence.Insert(currentData.initialDelay, tweener);
                    }
                }

                tweenSequence.SetAutoKill(false);
            }

            return tweenSequence;
        }
        #endregion
    }
}
