/*
 * The detail card for the survivor picked in the selector. It extends the row display with name,
 * level, class and a stats panel. SetTroop re-enables the parts that ResetDisplay hides, so the
 * two can alternate as the selection is made and cleared.
 */
using System.Collections.Generic;

using TMPro;
using UI.Survivors;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class WellnessSelectedTroopDisplay : WellnessTroopDisplay {

    public TMP_Text nameLabel;
    public TMP_Text levelLabel;
    public TMP_Text classLabel;
    public SurvivorStatsDisplay statsDisplay;


    public override void SetTroop( SurvivorBase survivor, bool showHealthDisplay ) {
        // These must be reactivated because ResetDisplay deactivates them.
        rarityBadge.gameObject.SetActive( true );
        healthBar.gameObject.SetActive( true );

        base.SetTroop( survivor, showHealthDisplay );

        List<StatEntry> stats = new List<StatEntry>();
        for ( int i = 0; i < survivor.stats.Count; i++ ) {
            StatEntry stat = survivor.stats[i];
            // Health and Power are left out of the stats panel. The remaining stats keep the
            // survivor's order.
            if ( stat.stat != SurvivorBase.Stat.Health && stat.stat != SurvivorBase.Stat.Power ) {
                stats.Add( stat );
            }
        }

        statsDisplay.gameObject.SetActive( true );
        statsDisplay.ShowStats( stats );

        nameLabel.text = survivor.Name();
        levelLabel.text = "Level " + survivor.Level;
        classLabel.text = survivor.clazz.ToString();

    }


    /// <summary>
    /// Blanks every element. The view calls this when the list is rebuilt and when nothing is
    /// selected.
    /// </summary>
    public void ResetDisplay() {
        maxLevelGroup.SetActive( false );
        injuredGroup.gameObject.SetActive( false );
        statsDisplay.gameObject.SetActive( false );
        rarityBadge.gameObject.SetActive( false );
        rarityBadge.ResetDisplay();
        healthBar.gameObject.SetActive( false );
        portrait.ImageRef = null;
        nameLabel.text = string.Empty;
        levelLabel.text = string.Empty;
        classLabel.text = string.Empty;
    }
}
