using UnityEngine;
using Core.UISystem;

namespace Core.UISystem
{
    /// <summary>
    /// This is an example of how to animate a unity Selectable.
    /// this animation works via the EventSystem
    /// </summary>
    [RequireComponent(typeof(SelectableUIEventHandler))]
    public class SelectableScaleAnimation : SelectableAnimationBase<ScaleAnimationSequence, ScaleAnimationData>
    {
        public Transform AnimationTarget;
        public SelectableScaleAnimationConfig ScaleConfig;

        public SelectableUIEventHandler Selectable { get; private set; }

        /// <summary>
        /// Keeps track of the object's starting scale.  This is so animations
        /// are applied relative to the object's current scale at start of play so an animation's scale is
        /// a multiple of the object
        /// </summary>
        protected Vector3 StartScale { get; set; }

        /// <summary>
        /// Applies the key data as is.  If the keydata is a default data as a placeholder for a missing animation we just assign it's scale.
        /// This will be used if we try to animate on a selectable without an animation set (like the Normal state for example)
        /// </summary>
        public override void ApplyKeyData(ScaleAnimationData keyData)
        {
            // Keys are multipliers of StartScale. A ScaleKey of 1 restores the scale captured in
            // Awake, and 1.2 makes it a fifth larger.
            AnimationTarget.localScale = StartScale * keyData.ScaleKey;
        }

        /// <summary>
        /// Apply the Animation called during the Update loop. the lerpPercent is
        /// the weight between both keys. This will use those weights and it's own EaseType to figure out the weight.
        /// </summary>
        /// <param name="currentKey"></param>
        /// <param name="nextKey"></param>
        /// <param name="lerpPercent"></param>
        public override void ApplyAnimation(ScaleAnimationData currentKey, ScaleAnimationData nextKey, float lerpPercent)
        {
            // The blend is always applied to StartScale, not to the current scale, so repeated
            // frames never compound.
            AnimationTarget.localScale = StartScale * currentKey.EvaluateScale(nextKey.ScaleKey, lerpPercent);
        }

        protected virtual void Awake()
        {
            Selectable = GetComponent<SelectableUIEventHandler>();
            // Captured once, before any animation has run. Every later enable reuses this value.
            StartScale = AnimationTarget.localScale;
        }

        protected virtual void OnEnable()
        {
            // Puts the animation target back to the captured scale, so an animation cut short by
            // disabling does not carry over into the next enable.
            AnimationTarget.localScale = StartScale;

            // Subscribed only while enabled, and OnDisable removes it, so a disabled object starts
            // no animations.
            Selectable.SelectionChanged += SelectionStateChanged;
        }

        protected virtual void OnDisable()
        {
            Selectable.SelectionChanged -= SelectionStateChanged;
        }

        protected virtual void SelectionStateChanged(SelectionState newState)
        {
            // ScaleConfig must be assigned, because every state change reads it.
            StartAnimation(ScaleConfig.GetStateData(newState));
        }
    }
}
