/*
 * Defines a keyframe that tweens one shader property of float, color or vector type after a delay,
 * and the sequence type built from such keys. Each Evaluate method passes percent through
 * ScaleCurve and blends from a given start value toward this key's target.
 */
using System;
using UnityEngine;

namespace Core.UISystem
{
    [Serializable]
    public class MaterialAnimationData : AnimationKeyFrameData
    {
        [Tooltip("The SHADER property name you want to tween.  i.e. '_Color' ")]
        [Space(10)]
        public string materialProperty;

        [Tooltip("How long to wait before this tween begins (in seconds)")]
        [Space(10)]
        public float initialDelay;

        [Tooltip("What type of property do you want to tween?")]
        [Space(10)]
        public MaterialAnimationType materialAnimationType;

        [Header("Only Assign Property that matches your Animation Type.")]
        [Tooltip("Float that will be tweened to.")]
        public float targetFloat;

        [Tooltip("Color that will be tweened to.")]
        public Color targetColor;

        [Tooltip("Vector that will be tweened to.")]
        public Vector4 targetVector;

        [Tooltip("How long to wait before this tween begins (in seconds)")]
        [Space(10)]
        public AnimationCurve ScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        /// <summary>
        /// LerpUnclamped lets curve values outside 0..1 overshoot. For example, base 0, target 10
        /// and a curve value of 1.2 give 12.
        /// </summary>
        public float EvaluateFloat(float baseValue, float percent)
        {
            return Mathf.LerpUnclamped(baseValue, targetFloat, ScaleCurve.Evaluate(percent));
        }

        /// <summary>
        /// Color.Lerp clamps the curve value to 0..1, so unlike EvaluateFloat this cannot pass the
        /// target color; EvaluateVector behaves the same way.
        /// </summary>
        public Color EvaluateColor(Color initialColor, float percent)
        {
            return Color.Lerp(initialColor, targetColor, ScaleCurve.Evaluate(percent));
        }

        public Vector4 EvaluateVector(Vector4 initialVector, float percent)
        {
            return Vector4.Lerp(initialVector, targetVector, ScaleCurve.Evaluate(percent));
        }
    }

    [Serializable]
    public class MaterialAnimationSequence : AnimationSequenceData<MaterialAnimationData>
    {
    }
}
