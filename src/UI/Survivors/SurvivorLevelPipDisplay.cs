/*
 * Shows level progress as a row of pips filled with the class color. A label gives the next
 * multiple of the pip count, or "MAX" at the last level.
 */
using UnityEngine;
using TMPro;
using ServerData;

namespace UI.Survivors
{
	public class SurvivorLevelPipDisplay : MonoBehaviour
	{
		public static readonly Color DefaultColor = Color.gray;
		
		public TMP_Text PipResetLevel;
		public SurvivorLevelPip[] LevelPips;

		public void SetLevelPips (LevelProgress levelProgress, Color classColor)
		{
			if (levelProgress.LastLevel) {
				SetPips (LevelPips.Length, classColor);
				PipResetLevel.text = "MAX";
			} else {
				// With 5 pips at level 7, 7 % 5 lights 2 pips and ((7 / 5) + 1) * 5 gives "LVL
				// 10". At level 10, no pips light and the label reads "LVL 15". LevelPips must be
				// non-empty here, or the modulo throws.
				SetPips (levelProgress.Level % LevelPips.Length, classColor);
				int lvl = ((levelProgress.Level / LevelPips.Length) + 1) * LevelPips.Length;
				PipResetLevel.text = "LVL " + lvl; 
			}
		}

		void SetPips (int numberOfPips, Color classColor)
		{
			// Pips below the count take the class color and the rest revert to gray, so colors
			// from an earlier call never linger.
			for (int i = 0; i < LevelPips.Length; i++) {
				if (i < numberOfPips) {
					LevelPips [i].SetPip (classColor);
				} else {
					LevelPips [i].SetPip (DefaultColor);
				}
			}
		}
	}
}
