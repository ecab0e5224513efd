/*
 * Shows at most one wounded icon for a survivor, or hides the whole object when the survivor is
 * not wounded.
 */
using UnityEngine;

namespace UI.Survivors
{
	public class SurvivorWoundedIconDisplay : MonoBehaviour
	{
		public GameObject woundedIcon;
		public GameObject criticallyWoundedIcon;

		public void SetSurvivor (SurvivorBase survivor)
		{
			// Pending heal and critical wounds are checked before plain Wounded, so a survivor
			// matching both shows only the critical icon.
			if (survivor.IsPendingHeal || survivor.IsCriticallyWounded) {
				criticallyWoundedIcon.SetActive (true);
				woundedIcon.SetActive (false);
				gameObject.SetActive (true);
			} else if (survivor.Wounded) {
				criticallyWoundedIcon.SetActive (false);
				woundedIcon.SetActive (true);
				gameObject.SetActive (true);
			} else {
				gameObject.SetActive (false);
			}
		}
	}
}
