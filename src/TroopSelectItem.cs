/*
 * Fills a survivor list entry. A null survivor clears the portrait and rarity; otherwise the
 * portrait, rarity and level are shown, and an optional stat widget shows Leadership for council
 * members or the chosen stat for everyone else. A non-council survivor is marked wounded, with the
 * blood overlay and the wounded color, when current health is below its maximum.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using TalreRia;

using UI.Survivors;

public class TroopSelectItem : MonoBehaviour
{
    [Header("Survivor Data")]
    public WebSprite portrait;
    public TextMeshProUGUI levelTxt;
    public Button selectBtn;
    public StatItem dynamicStat;
    public GameObject injuredBlood;

    public SurvivorRarityDisplay rarityDisplay;

    /// <summary>
    /// Stat to show on the widget. Invalid means Populate falls back to Health, and every
    /// SetTroopAndType call overwrites this field.
    /// </summary>
    SurvivorBase.Stat troopType = SurvivorBase.Stat.Invalid;

    public void SetTroop(SurvivorBase troop)
    {
        SetTroopAndType(troop, SurvivorBase.Stat.Invalid);
    }

    public void SetTroopAndType(SurvivorBase troop, SurvivorBase.Stat statType)
    {
        troopType = statType;

        if (ReferenceEquals(null, troop))
        {
            Cleanup();
        }
        else
        {
            Populate(troop);
        }
    }

    void Cleanup()
    {
        portrait.ImageRef = null;
        rarityDisplay.ResetDisplay();
    }

    void Populate(SurvivorBase troop)
    {
        portrait.ImageRef = troop.portrait;
        rarityDisplay.ShowRarity(troop.Rarity(), troop.Clazz());
        
        levelTxt.text = troop.Level.ToString();

        if (injuredBlood != null)
            injuredBlood.SetActive(false);

        if (dynamicStat != null)
        {
            // The color and the blood overlay are reset first so that a reused entry does not keep
            // the wounded look of a previous survivor.
            dynamicStat.SetValueColor(UIConfig.UIColor.StatNormal);
			if (troop.Council)
			{
                dynamicStat.SetStatIconNameWithTypeValue(SurvivorBase.Stat.Leadership, (int)troop.GetStat(SurvivorBase.Stat.Leadership).value );
			}
			else
			{
				if (troopType == SurvivorBase.Stat.Invalid)
				{
					troopType = SurvivorBase.Stat.Health;
				}
				dynamicStat.SetStatIconNameWithTypeValue(troopType, (int)troop.GetStat(troopType).value);

				float currentHealth = troop.GetStat(SurvivorBase.Stat.Health).value;
				int maxHealth = troop.GetStat(SurvivorBase.Stat.Health).max;
				if (currentHealth < maxHealth)
				{
					if (injuredBlood != null)
						injuredBlood.SetActive(true);
					dynamicStat.SetValueColor(UIConfig.UIColor.StatHealthWounded);
				}
			}
        }
    }
}
