using TMPro;

using UnityEngine;

namespace Map.Nodes {
	/// <summary>
	/// Simple IRaidingPartiesView implementation that maintains a simple counter for the number of
	/// raiding parties that are currently heading towards this node.
	/// </summary>
	public class RaidingPartiesView : MonoBehaviour, IRaidingPartiesView {
		[Header("Raiding Party Icon")]
		[Validation.Required(1, "MapNode must have Raiding Party Icon", false, false)] public MeshRenderer raidingPartyIcon;
		private GameObject raidingPartyIconGameObject;

		[Validation.Required(1, "MapNode must have Raiding Party Text", false, false)] public TextMeshPro raidingPartyText;

		/// <summary>
		/// Both the renderer and its object are toggled so the icon is hidden either way.
		/// </summary>
		private void ShowRaidCounter(bool show) {
			raidingPartyIcon.enabled = show;
			if (raidingPartyIconGameObject == null) {
				raidingPartyIconGameObject = raidingPartyIcon.gameObject;
			}
			raidingPartyIconGameObject.SetActive(show);
		}

		/// <summary>
		/// The text is always updated, but the icon only shows for counts above zero.
		/// </summary>
		public void SetRaidCounter(int newValue) {
			raidingPartyText.text = newValue.ToString();

			if (newValue > 0) {
				ShowRaidCounter(true);
			} else {
				ShowRaidCounter(false);
			}
		}
	}
}
