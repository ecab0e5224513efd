/*
 * Displays a resource tile's amount and type through its combo view, and while enabled registers
 * with FastPollableManager for a late-update callback. When a raiding party is scavenging the
 * tile, SetNode records that party and the amount expected to remain afterwards. Each late update
 * then moves the shown amount from the tile's value toward that target over the party's state time
 * span. The occupied-force state and enemy raid count are also pushed to the combo view.
 */
using System;
using System.Collections.Generic;

using ServerData.Map.Nodes;

using UnityEngine;

using Object = UnityEngine.Object;

namespace Map.Nodes {
	public class ResourceNodeController : MapNodeController, FastPollableManager.IPollableLateUpdate {

		private Resource_ComboView comboView;

		/// <summary>
		/// A single linked-list node is created once in Awake and reused, so OnEnable and OnDisable
		/// register and unregister the same entry.
		/// </summary>
		private LinkedListNode<FastPollableManager.IPollableLateUpdate> LateUpdateNode;

		private ServerData.Map.RaidingParties.IRaidingParty ScavangingRaidingParty;

		/// <summary>
		/// This is the amount expected to remain when scavenging ends. It is only recalculated when
		/// a different party starts scavenging.
		/// </summary>
		private int ScavangeResourceTarget;

		public ResourceNodeController() {
		}

		public void OnLateUpdate() {
			if (node != null) {
				ResourceNode rnode = node.Node as ResourceNode;
				if (rnode != null && ScavangingRaidingParty != null && ScavangingRaidingParty != null) {
					Timestamp.Duration duration = new Timestamp.Duration(ScavangingRaidingParty.StateStartTime, ScavangingRaidingParty.StateEndTime);
					float pct = duration.PercentComplete;
					// Example: Value 100 with a target of 70 at 50% progress gives Lerp 85, which
					// is clamped to the range 0 to 100 and shown as 85. Past 100% the target is
					// shown directly.
					if (pct <= 1.0f) {
						comboView.SetResources((int)Mathf.Clamp(Mathf.Lerp(rnode.Value, ScavangeResourceTarget, pct), 0f, rnode.Value));
					} else {
						comboView.SetResources(ScavangeResourceTarget);
					}
				}
			}
		}

		public override void SetNode(ServerData.Map.Tiles.TileData tileData) {
			// base.SetNode stores the tile and calls the UpdateDisplay override below, so
			// comboView must already be set by Awake.
			base.SetNode(tileData);
			if (tileData != null) {
				ResourceNode rnode = tileData.Node as ResourceNode;
				if (rnode != null) {
					comboView.SetResources(rnode.Value);
					comboView.SetResourceType(rnode.Resource);
					if (tileData.HasRaidingParties) {
						ResourceDescription description = rnode.GetResourceDescription();
						ServerData.Map.RaidingParties.IRaidingParty raid = node.RaidingParties.GetScavengingParty();
						if (raid != null) {
							// The target is computed only for a new party id, so repeated SetNode
							// calls during one scavenge keep the same interpolation end point.
							if (ScavangingRaidingParty == null || raid.Id != ScavangingRaidingParty.Id) {
								ScavangingRaidingParty = raid;
								// Integer division: a total load of 61 with weight 2 counts as 30
								// collected. A value of 100 then gives a target of 70, clamped to
								// the range 0 to the tile's value.
								int collectedResources = ScavangingRaidingParty.TotalLoad / description.weight;
								ScavangeResourceTarget = Mathf.Clamp(rnode.Value - collectedResources, 0, rnode.Value);
							}
							// Returning here keeps the party. Every other path falls through and
							// clears it, which stops the late-update interpolation.
							return;
						}
					}
				}
			}
			ScavangingRaidingParty = null;
		}

		public override void Awake() {
			// The combo view is fetched before base.Awake, and base.Awake still runs to set the
			// base views.
			comboView = base.GetComponent<Resource_ComboView>();
			LateUpdateNode = new LinkedListNode<FastPollableManager.IPollableLateUpdate>(this);
			base.Awake();
		}

		private void OnEnable() {
			FastPollableManager.Register(LateUpdateNode);
		}

		private void OnDisable() {
			FastPollableManager.Unregister(LateUpdateNode);
		}

		/// <summary>
		/// Replaces the base version without calling it and sends the same force and enemy raid
		/// count to the combo view instead of the base views.
		/// </summary>
		public override void UpdateDisplay() {
			if (node != null && node.IsBeingScavenged) {
				if (node.IsOccupiedByPlayer) {
					comboView.SetState(OccupiedForce.PLAYER);
				} else if (node.IsOccupiedByGuildmate) {
					comboView.SetState(OccupiedForce.ALLY);
				} else {
					comboView.SetState(OccupiedForce.ENEMY);
				}
				comboView.SetRaidCounter(node.GetNumberOfEnemyIncomingRaidingParties());
			} else {
				comboView.SetState(OccupiedForce.NONE);
				comboView.SetRaidCounter(0);
			}
		}

	}
}
