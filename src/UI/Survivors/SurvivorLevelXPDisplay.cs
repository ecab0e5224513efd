/*
 * Shows "Level N" and sets the bar directly from the progress fraction carried in LevelProgress.
 */
using TMPro;
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorLevelXPDisplay : MonoBehaviour
	{
		public TMP_Text LevelText;
		public ProgressItem ProgressBar;

		public void SetLevelProgress (ServerData.LevelProgress progress)
		{
			LevelText.text = "Level " + progress.Level;
			ProgressBar.SetProgressBarWithPerc (progress.Progress, false, false, 1.5f);
		}
	}
}
