using UnityEngine;
using UnityEngine.UI;

namespace Core.UISystem
{
    /// <summary>
    /// This is an example of how to animate a unity Selectable.
    /// this animation works via the EventSystem
    /// </summary>
    [RequireComponent(typeof(SelectableUIEventHandler))]
    public class SelectableUIColorAnimation : SelectableAnimationBase<ColorAnimationSequence, ColorAnimationData>
    {
        /// <summary>
        /// Each frame, every target receives the same colour. StartColors keeps each target's own
        /// original.
        /// </summary>
        public Graphic[] AnimationTargets;
        public SelectableColorAnimationConfig ColorConfig;

        public SelectableUIEventHandler Selectable { get; private set; }

        /// <summary>
        /// Original start colors.
        /// </summary>
        private Color[] StartColors { get; set; }

        /// <summary>
        /// Applies the key data as is.  If the keydata is a default data as a placeholder for a missing animation we just assign it's color.
        /// This will be used if we try to animate on a selectable without an animation set (like the Normal state for example)
        /// </summary>
        public override void ApplyKeyData(ColorAnimationData keyData)
        {
            // All targets take one colour, so targets that began with different colours end up
            // matching.
            AssignColorToAllTargets(keyData.KeyColor);
        }

        /// <summary>
        /// Apply the Animation called during the Update loop. the lerpPercent is
        /// the weight between both keys. This will use those weights and it's own EaseType to figure out the weight.
        /// </summary>
        /// <param name="currentKey"></param>
        /// <param name="nextKey"></param>
        /// <param name="lerpPercent"></param>
        public override void ApplyAnimation(ColorAnimationData currentKey, ColorAnimationData nextKey, float lerpPercent)
        {
            AssignColorToAllTargets(currentKey.EvaluateColor(nextKey.KeyColor, lerpPercent));
        }

        protected virtual void Awake()
        {
            Selectable = GetComponent<SelectableUIEventHandler>();
            // Holds one saved colour per target, index-aligned with AnimationTargets. OnEnable
            // indexes it by the current AnimationTargets length, so that array must not grow after
            // Awake.
            StartColors = new Color[AnimationTargets.Length];
            for (int i = 0; i < AnimationTargets.Length; ++i)
            {
                StartColors[i] = AnimationTargets[i].color;
            }
        }

        protected virtual void OnEnable()
        {
            for (int i = 0; i < AnimationTargets.Length; ++i)
            {
                // Restores each target's own original colour, so a colour left by an interrupted
                // animation does not survive re-enabling.
                AnimationTargets[i].color = StartColors[i];
            }
            Selectable.SelectionChanged += SelectionStateChanged;
        }

        protected virtual void OnDisable()
        {
            Selectable.SelectionChanged -= SelectionStateChanged;
        }

        protected virtual void SelectionStateChanged(SelectionState newState)
        {
            // ColorConfig must be assigned, because every state change reads it.
            StartAnimation(ColorConfig.GetStateData(newState));
        }

        private void AssignColorToAllTargets(Color newColor)
        {
            for (int i = 0; i < AnimationTargets.Length; i++)
            {
                AnimationTargets[i].color = newColor;
            }
        }
    }
}
