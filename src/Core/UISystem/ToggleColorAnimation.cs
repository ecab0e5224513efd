using UnityEngine;
using UnityEngine.UI;
namespace Core.UISystem
{
    /// <summary>
    /// Derived from the SelectableUIColorAnimation behaviour, this class has the added functionality of being able to
    /// set a color that is Played whenever the Toggle is checked.  This works well when individual toggles are
    /// used in a group to specify selections
    /// </summary>
    public class ToggleColorAnimation : SelectableUIColorAnimation
    {
        /// <summary>
        /// Used instead of ColorConfig whenever the Toggle is on.
        /// </summary>
        public SelectableColorAnimationConfig ToggledColorConfig;

        public Toggle Toggle { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // Needs a Toggle on the same object, because OnEnable reads Toggle.isOn straight away.
            Toggle = GetComponent<Toggle>();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Runs after base.OnEnable has restored the start colours, so a toggle that is already
            // on shows the toggled look immediately.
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
            // toggled look persists through hover and press.
            if (Toggle.isOn)
            {
                StartAnimation(ToggledColorConfig.GetStateData(newState));
            }
            else
            {
                StartAnimation(ColorConfig.GetStateData(newState));
            }
        }


        private void OnToggleChanged(bool newToggleValue)
        {
            if (newToggleValue)
            {
                // A toggle change replays the current pointer state, using the config that matches
                // the new value.
                StartAnimation(ToggledColorConfig.GetStateData(Selectable.CurrentState));
            }
            else
            {
                StartAnimation(ColorConfig.GetStateData(Selectable.CurrentState));
            }
        }
    }
}
