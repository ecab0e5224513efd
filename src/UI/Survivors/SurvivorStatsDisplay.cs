/*
 * Rebuilds a list of pooled stat items under its own transform each time stats are shown.
 */
using Validation;
using System.Collections.Generic;
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorStatsDisplay : MonoBehaviour
	{
		[Required (ErrorMessage = "SurvivorStatsDisplay has no prefab assigned")]
		public StatItem StatPrefab;

		public void ShowStats (List<StatEntry> stats)
		{
			// All previous items go back to the pool first, so the child count matches the new
			// list instead of growing with each call.
			SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.RecycleAllChildren (this.transform);
			for (int i = 0; i < stats.Count; i++) {
				// One item is spawned per entry, in list order; an empty list leaves no items.
				StatItem statItem = SingletonMonoBehaviour <DisablePool, CreateOnRequest>.instance.SpawnOnParent <StatItem> (this.StatPrefab, this.transform);
				statItem.SetWithEntry (stats [i]);
			}
		}
	}
}
