/*
 * Fills one survivor display: portrait, rarity badge and a progress bar showing either health or
 * level progress. In health mode the max-level and injured indicators are hidden. In XP mode a
 * max-level survivor shows the max-level badge, and any other survivor hands the injured icon to
 * SetSurvivor. valueText and levelTxt are checked for null before use.
 */
using TMPro;
using UI.Survivors;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Validation;


public class WellnessTroopDisplay : MonoBehaviour {

    [Required]
    public WebSprite portrait;
    [Required]
    public SurvivorRarityDisplay rarityBadge;
    [Required]
    public ProgressItem healthBar;
    [Required]
    public GameObject maxLevelGroup;
    [Required]
    public SurvivorWoundedIconDisplay injuredGroup;

    public TextMeshProUGUI levelTxt;


    public virtual void SetTroop( SurvivorBase survivor, bool showHealthDisplay ) {
        portrait.ImageRef = survivor.Portrait();
        rarityBadge.ShowRarity( survivor.Rarity(), survivor.Clazz() );

        if ( showHealthDisplay ) {
            StatEntry health = survivor.GetStat( SurvivorBase.Stat.Health );
            // The bar takes the ratio of current to maximum health; for example, value 30 and max
            // 120 give 0.25.
            healthBar.SetProgressBarWithPerc( health.value / health.max );

            maxLevelGroup.SetActive( false );
            injuredGroup.gameObject.SetActive( false );

            if ( healthBar.valueText != null ) {
                healthBar.valueText.text = string.Format( "{0}/{1} HP", health.value, health.max );
            }
        }
        else {
            healthBar.SetProgressBarWithPerc( survivor.LevelProgress.Progress );

            // The max-level badge and the injured icon are never left on together in this mode.
            if ( survivor.AtMaxLevel ) {
                maxLevelGroup.SetActive( true );
                injuredGroup.gameObject.SetActive( false );
            }
            else {
                maxLevelGroup.SetActive( false );
                injuredGroup.SetSurvivor( survivor );
            }

            if ( healthBar.valueText != null ) {
                // For example, shows "40/100 XP" using the survivor's current XP and the XP needed
                // for the next level.
                healthBar.valueText.text = string.Format( "{0}/{1} XP", survivor.LevelProgress.Xp, survivor.LevelProgress.NextLevelXp );
            }
            if ( levelTxt != null ) {
                levelTxt.text = survivor.Level.ToString();
            }
        }
    }
}
