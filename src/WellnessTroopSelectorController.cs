/*
 * Holds the selector's state: the building, the chosen survivor and whether the mode is healing.
 * ShowSelector must run first, because it clears the selection and sets the building the view
 * reads. Each state change then asks the view to redraw. Produce locks the UI and sends the
 * request, and success unlocks it and closes the panel.
 */
using TMPro;
using UI.Survivors;
using UnityEngine;

public class WellnessTroopSelectorController {

    WellnessTroopSelectorView _view;
    UIPanel _panel;


    public WellnessTroopSelectorController( WellnessTroopSelectorView view, UIPanel panel ) {
        _view = view;
        _panel = panel;
    }


    #region Properties

    public WellnessCenter WellnessCenter { get; private set; }
    public SurvivorBase SelectedSurvivor { get; private set; }
    public bool IsHealing { get; private set; }

    public bool HasSelectedSurvivor {
        get { return SelectedSurvivor != null; }
    }

    #endregion

    #region Methods

    public void ShowSelector( SurvivorBase[] survivors, WellnessCenter wellnessCenter, bool isHealing ) {
        // Clearing the selection first means a reopened selector starts with nobody chosen.
        SelectedSurvivor = null;
        IsHealing = isHealing;
        WellnessCenter = wellnessCenter;
        _view.ShowSelector( survivors );
        _view.UpdateDisplay();
    }

    public void SelectSurvivor( SurvivorBase survivor ) {
        SelectedSurvivor = survivor;
        _view.UpdateDisplay();
    }

    public void Produce( bool immediate ) {
        UIMgr.Instance.IsUILocked = true;
        // On error, the UI is left to the standard error handler passed here. OnProduceFailure is
        // used by the view's level-up button instead.
        WellnessCenter.Produce( SelectedSurvivor, immediate, OnProduceSuccessful, ErrorPanel.DoStandardErrorUnlockUI );
    }

    public void OnProduceSuccessful( NetMsg.Response response ) {
        Hide();
    }

    public void OnProduceFailure( NetMsg.Response response ) {
        Hide();
        ErrorPanel.DoStandardError( response );
    }

    public void Hide() {
        // Releases the lock that Produce set.
        UIMgr.Instance.IsUILocked = false;
        _panel.Close();
    }

    #endregion

}
