/*
 * A popup panel that shows one of two child groups: a troop selector for a training ground or
 * hospital, or a view for a single critically wounded survivor. The static entry points look up
 * the panel through UIMgr and pick a path by building type. Each path first sets up its
 * controller, then switches which group is visible, then calls Open. Selector lists come from the
 * character's raidable survivors. TroopSelectorController must be assigned from outside before any
 * open call.
 */
using System.Collections.Generic;

using ServerData.Buildings;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;


public class WellnessDetailsPanel : UIPanel {

    public override UIConfig.LayerNames Layer {
        get { return UIConfig.LayerNames.Popup; }
    }

    public GameObject troopSelectorGroup;
    public GameObject criticallyWoundedGroup;

    public WellnessTroopSelectorController TroopSelectorController { get; set; }
    public WellnessCriticallyWoundedController CriticallyWoundedController { get; set; }


    /// <summary>
    /// A building that is neither TrainingGrounds nor Hospital matches no branch, so the panel is
    /// left as it was.
    /// </summary>
    public static void View( IBuilding building ) {
        var panel = UIMgr.Instance.FindPanel<WellnessDetailsPanel>();

        if ( building is TrainingGrounds ) {
            panel.OpenForTraining( building as TrainingGrounds );
        }
        else if ( building is Hospital ) {
            panel.OpenForHealing( building as Hospital );
        }
    }

    public static void ViewCriticallyWounded( Hospital building, SurvivorBase woundedSurvivor ) {
        var panel = UIMgr.Instance.FindPanel<WellnessDetailsPanel>();
        panel.OpenForCriticallyWounded( building, woundedSurvivor );
    }

    /// <summary>
    /// Passing false for isHealing makes the rows and the detail card show XP progress and training
    /// actions.
    /// </summary>
    public void OpenForTraining( TrainingGrounds building ) {
        //Get the correct lists of survivors to display.
        TroopSelectorController.ShowSelector( GetTrainableTroops().ToArray(), building, false );

        OpenSelector();
    }

    /// <summary>
    /// Passing true for isHealing makes the rows show health bars and the card offer the healing
    /// buttons.
    /// </summary>
    public void OpenForHealing( Hospital building ) {
        //Get the correct lists of survivors to display.
        TroopSelectorController.ShowSelector( GetWoundedTroops().ToArray(), building, true );

        OpenSelector();
    }

    /// <summary>
    /// The two groups are exclusive: each open path hides one and shows the other before Open.
    /// </summary>
    public void OpenSelector() {
        criticallyWoundedGroup.SetActive( false );
        troopSelectorGroup.SetActive( true );
        Open();
    }

    public void OpenCriticallyWounded() {
        criticallyWoundedGroup.SetActive( true );
        troopSelectorGroup.SetActive( false );
        Open();
    }

    public void OpenForCriticallyWounded( Hospital building, SurvivorBase woundedSurvivor ) {
        CriticallyWoundedController.Show( building, woundedSurvivor );
        OpenCriticallyWounded();
    }

    /// <summary>
    /// Two loops keep this order: non-max council survivors, then non-max other survivors, then the
    /// max-level ones from both lists in the order met. For example, council [A max, B] and others
    /// [C, D max] gives [B, C, A, D].
    /// </summary>
    public List<SurvivorBase> GetTrainableTroops() {
        List<SurvivorBase> resultingSurvivors = new List<SurvivorBase>();

        //Council troops of this council.
        var atMaxLevelSurvivors = new List<SurvivorBase>();
        var souncilSurvivors = Character.Instance.RaidableCouncil();
        for ( int i = 0; i < souncilSurvivors.Count; i++ ) {
            var survivor = souncilSurvivors[i];
            if ( !survivor.AtMaxLevel ) {
                resultingSurvivors.Add( survivor );
            }
            else {
                atMaxLevelSurvivors.Add( survivor );
            }
        }

        //All other troops.
        var survis = Character.Instance.RaidableSurvivors();
        for ( int i = 0; i < survis.Count; i++ ) {
            var survivor = survis[i];
            if ( !survivor.AtMaxLevel ) {
                resultingSurvivors.Add( survivor );
            }
            else {
                atMaxLevelSurvivors.Add( survivor );
            }
        }
        resultingSurvivors.AddRange( atMaxLevelSurvivors );// Add max level ones at the end

        return resultingSurvivors;
    }

    /// <summary>
    /// Only RaidableSurvivors is scanned, not the council list. An empty result makes the view show
    /// the nothing-to-heal message.
    /// </summary>
    public List<SurvivorBase> GetWoundedTroops() {
        List<SurvivorBase> resultingSurvivors = new List<SurvivorBase>();
        var survis = Character.Instance.RaidableSurvivors();
        for ( int i = 0; i < survis.Count; i++ ) {
            var survivor = survis[i];
            if ( survivor.Wounded ) {
                resultingSurvivors.Add( survivor );
            }
        }

        return resultingSurvivors;
    }

    public override void Awake() {
        base.Awake();

        // The escape button closes the panel.
        EscapeButton.onClick.AddListener( Close );
    }
}
