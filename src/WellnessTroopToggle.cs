/*
 * One selectable row in the selector list. It wraps a Toggle and a WellnessTroopDisplay and
 * reports its survivor when switched on. Rows come from a pool, so SetToggle resets the toggle
 * state and its listeners each time.
 */
using UnityEngine;
using UnityEngine.UI;


public class WellnessTroopToggle : MonoBehaviour {
    #region Delegates

    public delegate void SurvivorSelected( SurvivorBase survivor );

    #endregion

    #region Serialized Variables
    public Toggle toggle;
    public WellnessTroopDisplay display;

    #endregion

    #region Properties

    SurvivorBase _survivor;
    SurvivorSelected _selectAction;

    #endregion

    #region Methods

    public void SetToggle( SurvivorBase survivor, SurvivorSelected selectAction, ToggleGroup toggleGroup, bool showHealthDisplay ) {
        toggle.group = toggleGroup;
        // Turned off before rebinding; any false value this sends is ignored by OnToggled.
        toggle.isOn = false;
        _survivor = survivor;
        _selectAction = selectAction;
        display.SetTroop( survivor, showHealthDisplay );

        // Clearing listeners stops a reused row from firing once for each earlier SetToggle.
        toggle.onValueChanged.RemoveAllListeners();
        toggle.onValueChanged.AddListener( OnToggled );
    }

    public void OnToggled( bool isOn ) {
        // Only switching on selects. Switching off, as happens when another row in the group is
        // chosen, does nothing.
        if ( isOn && _selectAction != null && _survivor != null ) {
            _selectAction( _survivor );
        }
    }

    #endregion
}
