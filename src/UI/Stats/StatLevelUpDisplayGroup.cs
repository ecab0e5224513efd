/*
 * Fills the child StatLevelUpDisplay components, inactive ones included, with the given stats in
 * order. Displays beyond the list are hidden, and stats beyond the number of displays are not
 * shown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Stats
{
    public class StatLevelUpDisplayGroup : MonoBehaviour
    {
        public void ShowStats(List<StatEntry> stats)
        {
            StatLevelUpDisplay[] displays = GetComponentsInChildren<StatLevelUpDisplay>(true);

            for (int i = 0; i < displays.Length; ++i)
            {
                if (i >= stats.Count)
                {
                    displays[i].gameObject.SetActive(false);
                    continue;
                }
                displays[i].SetStat(stats[i]);
                displays[i].gameObject.SetActive(true);
            }
        }
    }
}
