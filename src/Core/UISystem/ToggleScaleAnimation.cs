using UnityEngine;
using UnityEngine.UI;

namespace Core.UISystem
{
    /// <summary>
    /// Derived from the SelectableScaleAnimation behaviour, this class has the added functionality of being able to
    /// set a scale that is Played whenever the Toggle is checked.  This works well when individual toggles are
    /// used in a group to specify selections
    /// </summary>
    [RequireComponent(typeof(Toggle))]
    public class ToggleScaleAnimation : SelectableScaleAnimation
    {
        /// <summary>
        /// Used instead of ScaleConfig whenever the Toggle is on.
        /// </summary>
        public SelectableScaleAnimationConfig ToggledScaleConfig;

        public Toggle Toggle { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // The Toggle is guaranteed by RequireComponent. OnEnable reads Toggle.isOn straight
            // away.
            Toggle = GetComponent<Toggle>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs after base.OnEnable has reset the scale, so a toggle that is already on shows
            // the toggled scale immediately.
            OnToggleChanged(Toggle.isOn);
            Toggle.onValueChanged.AddListener(OnToggleChanged);
        }

        protected override void OnDisable()
        {
            Toggle.onValueChanged.RemoveListener(OnToggleChanged);
            base.OnDisable();
        }

        protected override void SelectionStateChanged(SelectionState newState)
        {
            // Pointer state changes pick their config from the current toggle value, so the
            // toggled scale persists through hover and press.
            if (Toggle.isOn)
            {
                StartAnimation(ToggledScaleConfig.GetStateData(newState));
            }
            else
            {
                StartAnimation(ScaleConfig.GetStateData(newState));
            }
        }


        private void OnToggleChanged(bool newToggleValue)
        {
            if (newToggleValue)
            {
                // A toggle change replays the current pointer state, using the config that matches
                // the new value.
                StartAnimation(ToggledScaleConfig.GetStateData(Selectable.CurrentState));
            }
            else
            {
                StartAnimation(ScaleConfig.GetStateData(Selectable.CurrentState));
            }
        }
    }
}
