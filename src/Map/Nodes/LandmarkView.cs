/*
 * Shows a landmark's name and turns on at most one of three state icons.
 */
using UnityEngine;
using TMPro;

namespace Map.Nodes {
	public class LandmarkView : MonoBehaviour, ILandmarkView {
		[Header("Text Pointers")]
		public TMP_Text NameLabel;

		public GameObject AvatarIcon;
		public GameObject LockedIcon;
		public GameObject OpenIcon;

		public void SetName(string name) {
			NameLabel.text = name;
		}

		public void SetState(LandmarkState newState) {
			// Every icon is switched off first, so changing state never leaves an old icon on.
			// CONTESTED and unknown states end with all three icons hidden.
			ClearState();
			switch (newState) {
				case LandmarkState.OPEN:
					OpenIcon.SetActive(true);
					break;
				case LandmarkState.INFESTED:
					LockedIcon.SetActive(true);
					break;
				case LandmarkState.CONTESTED:
					break;
				case LandmarkState.OCCUPIED:
					AvatarIcon.SetActive(true);
					break;
				default:
					break;
			}
		}

		private void ClearState() {
			AvatarIcon.SetActive(false);
			OpenIcon.SetActive(false);
			LockedIcon.SetActive(false);
		}
	}
}
