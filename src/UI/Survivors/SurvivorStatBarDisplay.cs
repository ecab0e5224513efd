/*
 * Shows one stat as an icon, a floored number and a bar.
 */
using UnityEngine;
using TMPro;

namespace UI.Survivors
{
	public class SurvivorStatBarDisplay : MonoBehaviour
	{
		public WebSprite icon;

		public ProgressItem progressBar;

		public TMP_Text valueLabel;

		public void SetStat (StatEntry stat, int maxValue)
		{
			icon.ImageRef = stat.StatIcon;
			// The label is floored, but the bar uses the raw value: 47.6 of a max of 100 reads
			// "47" with the bar at 0.476. Because value is a float, the division keeps its
			// fraction.
			float value = stat.ValueWithSelfBonus;
			valueLabel.text = Mathf.Floor (value).ToString ();
			progressBar.SetProgressBarWithPerc (value / maxValue, false, false, 1.5f);
		}
	}
}
