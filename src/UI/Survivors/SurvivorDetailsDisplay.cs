/*
 * Fills a survivor's detail view and keeps it in step with the survivor. SetSurvivor writes every
 * sub-display and subscribes to Changed, whose handler re-runs SetSurvivor; a successful talent
 * promotion re-runs it too. ClearSurvivor runs at the start of each fill and from Cleanup and
 * OnDestroy to drop the old subscription. Disabling only clears the portrait image, so the
 * subscription stays until Cleanup or destruction.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace UI.Survivors
{
    public class SurvivorDetailsDisplay : MonoBehaviour
    {
        public TMP_Text Name;
        public TMP_Text FlavorText;
        public StatItem Power;
        public WebSprite Portrait; 
        public SurvivorStatusDisplay StatusDisplay;
        public SurvivorTrainButton TrainButton;
        public SurvivorLevelXPDisplay LevelDisplay;
        public SurvivorTalentsDisplay TalentDisplay;
        public SurvivorHealthDisplay HealthDisplay;
        public SurvivorStatsDisplay StatsDisplay;
        public SurvivorRarityDisplay RarityDisplay;
        public SurvivorStatBarDisplay[] StatBars;

        SurvivorBase Survivor;

        public void SetSurvivor(SurvivorBase survivor)
        {
            // Dropping the previous subscription first keeps a refresh from adding a second
            // Changed handler.
            ClearSurvivor();

            Survivor = survivor;
            survivor.Changed += RefreshDisplay;
            
            Name.text = survivor.name;
            FlavorText.text = survivor.flavor;
            

            StatEntry powerStat = survivor.GetStat(SurvivorBase.Stat.Power);
            Power.SetWithEntry(powerStat);

            LevelDisplay.SetLevelProgress(survivor.LevelProgress);

            // The rarity displays
            RarityDisplay.ShowRarity(survivor.rarity, survivor.clazz);

            // The train button
            TrainButton.SetButton(survivor);

            // The status display
            StatusDisplay.SetStatus(survivor);

            TalentDisplay.SetTalents(survivor, OnPromoted, ErrorPanel.DoStandardError);

            StatsDisplay.ShowStats(survivor.GetSecondaryStats());

            Portrait.ImageRef = survivor.portrait;

            StatEntry health = survivor.GetStat(SurvivorBase.Stat.Health);
            // The health value is converted to an integer for the health display; max is passed
            // unchanged.
            HealthDisplay.SetHealth(System.Convert.ToInt32(health.value), health.max);

            // Determine the secondary stats high value
            List<StatEntry> stats = survivor.GetSecondaryStats();
            // highValue is the largest max among the secondary stats and scales every bar alike.
            // For maxes of 40, 75 and 60 it becomes 75; with no secondary stats it stays 0.
            int highValue = 0;
            for (int i = 0; i < stats.Count; i++)
            {
                if (stats[i].max > highValue)
                {
                    highValue = stats[i].max;
                }
            }

            // The stat bars
            for (int i = 0; i < StatBars.Length; i++)
            {
                // Bars pair with stats by index, and any bar without a matching stat is hidden.
                if (i < stats.Count)
                {
                    StatBars[i].gameObject.SetActive(true);
                    StatBars[i].SetStat(stats[i], highValue);
                }
                else
                {
                    StatBars[i].gameObject.SetActive(false);
                }
            }
        }

        public void Cleanup()
        {
            ClearSurvivor();
        }

        void OnDestroy()
        {
            ClearSurvivor();
        }

        void RefreshDisplay()
        {
            SetSurvivor(Survivor);
        }

        void ClearSurvivor()
        {
            if (Survivor != null)
            {
                Survivor.Changed -= RefreshDisplay;
            }
            Survivor = null;
        }

        void OnPromoted(NetMsg.Response response)
        {
            RefreshDisplay();
        }

        void OnDisable()
        {
            Portrait.ImageRef = null;
        }
    }
}
