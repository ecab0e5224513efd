/*
 * Single view component for a mission tile. It swaps the tile mesh by mission type from the shared
 * factory config and writes a level label. It shows an incoming-raid decorator mesh with a count
 * when SetRaidCounter stores a positive count, which EvaluateDecoratorMesh then reads.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ServerData.Map.Nodes;

namespace Map.Nodes {
	public class Mission_ComboView : MonoBehaviour, IMissionNodeView, IRaidingPartiesView {
		[Header("Mesh Pointers")]
		public MeshFilter missionMesh;

		public NodeObjectFactoryConfig factory;

		[Header("TextPointers")]
		public TMP_Text LevelLabel;

		[Header("Decorator Pointer")]
		public MeshFilter DecoratorMesh;

		private GameObject DecoratorObject;

		public TMP_Text RaidCount;
		private int raidCount;

		//evaluate whether or not to highlight
		public void EvaluateDecoratorMesh() {
			// Any positive count shows the decorator with the raid mesh and the number. Zero or
			// less hides it and blanks the text.
			if (raidCount > 0) {
				SetDecoratorMesh(true);
				if (DecoratorMesh != null) {
					DecoratorMesh.sharedMesh = factory.incomingRaid;
				}
				if (RaidCount != null) {
					RaidCount.text = raidCount.ToString();
				}
			} else {
				SetDecoratorMesh(false);
				if (RaidCount != null) {
					RaidCount.text = string.Empty;
				}
			}
		}

		public void SetDecoratorMesh(bool on) {
			// The decorator's GameObject is cached on first use. If DecoratorMesh is unassigned,
			// nothing is toggled.
			if (DecoratorObject == null && DecoratorMesh != null) {
				DecoratorObject = DecoratorMesh.gameObject;
			}
			if (DecoratorMesh != null) {
				DecoratorObject.SetActive(on);
			}
		}

		#region IMissionNodeView

		public void SetMissionType(MissionType mode) {
			// Any mission type other than the two named ones is drawn with the supply-run mesh.
			switch (mode) {
				case MissionType.ClearWalkers:
					missionMesh.sharedMesh = factory.clearWalker;
					break;
				case MissionType.SupplyRun:
					missionMesh.sharedMesh = factory.supplyRun;
					break;
				default:
					missionMesh.sharedMesh = factory.supplyRun;
					break;
			}
		}

		public void SetLevel(int level) {
			// The level label is optional, and a missing one is skipped.
			if (LevelLabel != null) {
				LevelLabel.text = level.ToString();
			}
		}
		#endregion IMissionNodeView

		#region IRaidingPartiesView

		public void SetRaidCounter(int count) {
			raidCount = count;
			EvaluateDecoratorMesh();
		}
		#endregion IRaidingPartiesView
	}
}
