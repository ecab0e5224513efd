/*
 * Shows a peace shield visual and a countdown timer until a protection timestamp passes, then
 * hides both. A coroutine waits out the remaining seconds, and a new timestamp replaces any
 * pending wait.
 */
using System.Collections;

using UnityEngine;

namespace Map.Nodes {
	public class PeaceShieldView : MonoBehaviour, IPeaceShieldView {
		public int protectedSecondsLeft;
		public GameObject peaceShieldVis;
		public TimerDisplay timerDisplay;

		private Coroutine timerCoroutine;

		public void SetProtectedUntil(Timestamp protectedUntil) {
			// A timestamp that is already reached or past hides both displays immediately. Both
			// display objects are optional, and missing ones are skipped.
			if (protectedUntil.SecondsFromNow <= 0) {
				DisableDisplays();
			} else {
				if (peaceShieldVis != null) {
					peaceShieldVis.SetActive(true);
				}
				if (timerDisplay != null) {
					timerDisplay.gameObject.SetActive(true);
					timerDisplay.Set(protectedUntil, null, null);
				}

				// The earlier wait is stopped so it cannot hide the displays before the new
				// expiry.
				if (timerCoroutine != null) {
					StopCoroutine(timerCoroutine);
				}
				timerCoroutine = StartCoroutine(WaitAndDisablePeaceShield(protectedUntil.SecondsFromNow));
			}
		}

		public IEnumerator WaitAndDisablePeaceShield(float delay) {
			// Real time is used, so the wait is not affected by Time.timeScale.
			yield return new WaitForSecondsRealtime(delay);
			DisableDisplays();
		}

		private void DisableDisplays() {
			if (timerDisplay != null) {
				timerDisplay.gameObject.SetActive(false);
			}
			if (peaceShieldVis != null) {
				peaceShieldVis.SetActive(false);
			}
		}
	}
}
