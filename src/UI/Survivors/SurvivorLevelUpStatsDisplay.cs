/*
 * Builds the stat list for the level-up screen: health for non-council survivors, power always,
 * then each other stat only when its next max exceeds its current max.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UI.Stats;

namespace UI.Survivors
{
    public class SurvivorLevelUpStatsDisplay : MonoBehaviour
    {
        public StatLevelUpDisplayGroup StatsDisplay;


        public void SetSurvivor(SurvivorBase survivor)
        {
            List<StatEntry> stats = new List<StatEntry>();

            if (!survivor.Council)
                stats.Add(survivor.GetStat(SurvivorBase.Stat.Health));

            stats.Add(survivor.GetStat(SurvivorBase.Stat.Power));

            for (int i = 0; i < survivor.stats.Count; i++)
            {
                StatEntry stat = survivor.stats[i];

                // Since they are visible we need to exclude them from the correct listing
                if (stat.stat != SurvivorBase.Stat.Health && stat.stat != SurvivorBase.Stat.Power)
                {
                    // A stat with max 50 and nextMax 55 is listed; one with 50 and 50 is left out
                    // because it will not grow.
                    if (stat.max < stat.nextMax)
                    {
                        stats.Add(stat);
                    }
                }
            }

            StatsDisplay.ShowStats(stats);
        }
    }
}
