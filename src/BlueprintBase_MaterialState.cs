using UnityEngine;
using System;
using Validation;
using DG.Tweening;

/// <summary>
/// ScriptableObject that's set up to give lots of control 
/// over what the MaterialState is and how it interacts with 
/// the objects material.
/// This is a flexible way to immediately
/// change materials or to have a transition between materials.
/// </summary>
[Serializable]
public class BlueprintBase_MaterialState : ScriptableObject
    {
    [SerializeField]
    public FloatStateEffect[] floatEffects;
    [SerializeField]
    public ColorStateEffect[] colorEffects;
    [SerializeField]
    public VectorStateEffect[] vectorEffects;

    /// <summary>
    /// Base data class to keep the three state effects
    /// with the same base fields
    /// </summary>
    [Serializable]
    public class StateEffect
        {
        [Tooltip ("Name of the property in the shader you want to tween.")]
        [SerializeField, Required("Property state effect missing property string", false)]
        public string materialProperty;
        [SerializeField]
        public StateEffectMotion stateEffectMotion;
        [SerializeField]
        public Ease stateEffectEase;
        [Tooltip ("How long the effect takes.")]
        [SerializeField]
        public float duration;
        [SerializeField, Tooltip ("How long to wait between loops")]
        public float loopDelay;
        }

    [Serializable]
    public class FloatStateEffect
        {
        [SerializeField]
        public StateEffect SE;

        /// <summary>
        /// Tweened to as an absolute value, not added to anything.
        /// </summary>
        [Tooltip ("Value that will be added to the default value.")]
        [SerializeField]
        public float modifyValue;

        }

    [Serializable]
    public class ColorStateEffect
        {

        [SerializeField]
        public StateEffect SE;

        [Tooltip ("Color that will be tweened to.")]
        [SerializeField]
        public Color targetColor;

        }

    [Serializable]
    public class VectorStateEffect
        {
        [SerializeField]
        public StateEffect SE;

        [Tooltip ("Vector that will be tweened to.")]
        [SerializeField]
        public Vector4 targetVector;

        }

    /// <summary>
    /// Once fires a single tween. The loop motions build a sequence that repeats forever until
    /// paused.
    /// </summary>
    public enum StateEffectMotion
        {
        Once,
        LoopRestart,
        LoopYoYo
        }
    }
