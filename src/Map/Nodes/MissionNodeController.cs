/*
 * Drives a mission tile's combo view, setting level, mission type and, for occupied tiles only,
 * the incoming raid count.
 */
using System;

using ServerData.Map.Nodes;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Map.Nodes {
	public class MissionNodeController : MapNodeController {

		private Mission_ComboView comboView;

		public MissionNodeController() {
		}

		public MissionNode MissionNode {
			get {
				if (node == null || node.Node == null) {
					return null;
				}
				return node.Node as MissionNode;
			}
		}

		/// <summary>
		/// Base Awake is not called, so the base views stay unset. UpdateDisplay here routes
		/// everything through the combo view instead.
		/// </summary>
		public override void Awake() {
			comboView = base.GetComponent<Mission_ComboView>();
		}

		public override void UpdateDisplay() {
			if (MissionNode != null) {
				comboView.SetLevel(MissionNode.Level);
				comboView.SetMissionType(MissionNode.MissionDescription.Mission);
			}
			if (node != null && node.IsOccupied) {
				comboView.SetRaidCounter(node.GetNumberOfIncomingRaidingParties());
			} else {
				comboView.SetRaidCounter(0);
			}
		}

	}
}
