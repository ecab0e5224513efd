/*
 * Tints an Image through the key colours of a ColorAnimationConfig asset, using a DOTween Sequence
 * built once on Awake or on the first Play. Play snaps the Image to the first key colour, then
 * rewinds and plays the sequence. Stop pauses and rewinds it and restores the colour the Image had
 * when the sequence was built; OnDisable calls Stop.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Core.UISystem
{
    public class ColorAnimation : TweenAnimation
    {
        #region Public fields

        public Image ColorTarget;

        public ColorAnimationConfig ColorConfig;

        #endregion

        #region Private properties

        private bool Initialized = false;

        private Color OriginalColor { get; set; }

        private Color StartColor { get; set; }
        #endregion

        #region Unity overrides

        void Awake()
        {
            Initialize();
        }
        #endregion

        #region Public member functions

        public override void Play()
        {
            Initialize();
            
            ColorTarget.color = StartColor;
            AnimationSequence.Rewind(true);
            AnimationSequence.Play();
        }

        public override void Stop()
        {
            AnimationSequence.Pause();
            AnimationSequence.Rewind(true);
            ColorTarget.color = OriginalColor;
        }
        #endregion

        #region Private functions

        void Initialize()
        {
            if(!Initialized)
            {
                AnimationSequence = DOTween.Sequence();
                OriginalColor = ColorTarget.color;
                // Reads key 0, so the config needs at least one key.
                StartColor = ColorConfig.AnimationSequence.SequenceKeys[0].KeyColor;
                AnimationSequence = InitializeTween(ColorConfig.AnimationSequence, ColorTarget, OriginalColor);                
                Initialized = true;
            }
        }

        /// <summary>
        /// Builds one colour tween per pair of neighbouring keys, appended so they run back to
        /// back. The segment into key i uses the Duration and ScaleCurve of key i - 1, so the last
        /// key's Duration and curve go unused. Example: keys red 1s, blue 0.5s, green give red to
        /// blue over 1s, then blue to green over 0.5s. With no keys it returns null.
        /// </summary>
        public static Sequence InitializeTween(ColorAnimationSequence seq, Image target, Color originalColor)
        {
            Sequence tweenSequence = DOTween.Sequence();
            if (seq.SequenceKeys.Length > 0)
            {
                for (int index = 1; index < seq.SequenceKeys.Length; ++index)
                {
                    ColorAnimationData previousData = seq.SequenceKeys[index - 1];
                    ColorAnimationData currentData = seq.SequenceKeys[index];
                    Tweener tweener = target.DOColor(currentData.KeyColor, previousData.Duration);
                    tweener.SetEase(previousData.ScaleCurve);
                    tweener.SetRelative(false);
                    // Not auto-killed, so the sequence can be rewound and replayed after
                    // completing.
                    tweener.SetAutoKill(false);
                    SetLooping(tweener, seq.Motion);
                    tweenSequence.Append(tweener);
                }
                       
                tweenSequence.SetAutoKill(false);
                return tweenSequence;
            }

            return null;
        }
        #endregion

        #region Unity overrides

        void OnDisable()
        {
            Stop();
        }
        #endregion
    }

    [System.Serializable]
    public class ColorAnimationData : AnimationKeyFrameData
    {
        public Color KeyColor;

        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1);

        /// <summary>
        /// Blends from KeyColor toward nextColor by the curve value at percent. The blend is
        /// unclamped, so curve values outside 0 to 1 overshoot; with the default linear curve,
        /// percent 0.5 gives the midpoint.
        /// </summary>
        public Color EvaluateColor(Color nextColor, float percent)
        {
            return Color.LerpUnclamped(KeyColor, nextColor, ScaleCurve.Evaluate(percent));
        }
    }
    [System.Serializable]
    public class ColorAnimationSequence : AnimationSequenceData<ColorAnimationData>
    {

    }

    public class ColorAnimationConfig : ScriptableObject
    {
        public ColorAnimationSequence AnimationSequence;
    }
}
