/*
 * Shows one status label for the first matching survivor state, and hides itself when none match.
 */
using TMPro;
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorStatusDisplay : MonoBehaviour
	{
		public TMP_Text StatusText;

		public void SetStatus (SurvivorBase survivor)
		{
			// The priority order is raiding, critically wounded, pending heal, training, then
			// healing. A raiding survivor who is also critically wounded still shows only
			// "raiding".
			if (survivor.IsRaiding) {
				gameObject.SetActive (true);
				StatusText.text = LanguageManager.Get ("SurvivorStatus_raiding");
				return;
			}
			if (survivor.IsCriticallyWounded) {
				gameObject.SetActive (true);
				StatusText.text = LanguageManager.Get ("SurvivorStatus_critically_wounded");
				return;
			}
			if (survivor.IsPendingHeal) {
				gameObject.SetActive (true);
				StatusText.text = LanguageManager.Get ("SurvivorStatus_pending_heal");
				return;
			}
			if (survivor.IsTraining) {
				gameObject.SetActive (true);
				StatusText.text = LanguageManager.Get ("SurvivorStatus_training");
				return;
			}
			if (survivor.IsHealing) {
				gameObject.SetActive (true);
				StatusText.text = LanguageManager.Get ("SurvivorStatus_healing");
				return;
			}

			// When no status applies, the whole object is hidden, not just the text.
			gameObject.SetActive (false);
		}
	}
}
