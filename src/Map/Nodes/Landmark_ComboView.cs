/*
 * Acts as the single view component for a landmark tile and implements several node view
 * interfaces. The state is drawn by swapping landmarkMesh to meshes from the shared factory
 * config. A positive raid count shows an incoming-raid decorator mesh and the number. Alliance and
 * avatar calls share the cached lastLevel, lastAvatar and lastMode. SetAlliance converts an
 * alliance into a badge mode and calls SetAvatar, which only swaps the mesh when one of those
 * three values changes. SetState(OCCUPIED) reuses lastMode, so the occupied colour follows the
 * last alliance given. The name, level and occupied-force setters of the avatar and force
 * interfaces do nothing here.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Map.Nodes {
	public class Landmark_ComboView : MonoBehaviour, IAllianceView, IAvatarView, ILandmarkView, IOccupiedForceView, IRaidingPartiesView {
		[Header("Mesh Pointers")]
		public MeshFilter landmarkMesh;

		public NodeObjectFactoryConfig factory;

		[Header("TextPointers")]
		public TMP_Text NameLabel;

		[Header("Decorator Pointer")]
		public MeshFilter DecoratorMesh;

		private GameObject DecoratorObject;

		public TMP_Text RaidCount;
		/// <summary>
		/// These caches start at 0, which equals the player mode. A first SetAvatar(0, 0, 0)
		/// therefore matches them and changes no mesh.
		/// </summary>
		private int raidCount;
		private int lastLevel;
		private int lastAvatar;
		private int lastMode;

		//evaluate whether or not to highlight
		public void EvaluateDecoratorMesh() {
			// Any positive count turns the decorator on with the raid mesh and writes the number.
			// Zero or a negative count hides the decorator and blanks the text.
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
			// The decorator's GameObject is cached on first use. With no DecoratorMesh assigned,
			// the call does nothing.
			if (DecoratorObject == null && DecoratorMesh != null) {
				DecoratorObject = DecoratorMesh.gameObject;
			}
			if (DecoratorMesh != null) {
				DecoratorObject.SetActive(on);
			}
		}

		#region ILandmarkView

		public void SetName(string name) {
			NameLabel.text = name;
		}

		public void SetState(LandmarkState newState) {
			switch (newState) {
				case LandmarkState.OPEN:
					landmarkMesh.sharedMesh = factory.openLandmarkFactory.neutralState;
					break;
				case LandmarkState.INFESTED:
					landmarkMesh.sharedMesh = factory.lockedLandmark;
					break;
				case LandmarkState.CONTESTED:
					landmarkMesh.sharedMesh = factory.cooldownLandmark;
					break;
				case LandmarkState.OCCUPIED:
					// The occupied mesh depends on the mode cached by the last SetAvatar or
					// SetAlliance call, so the alliance should be set for the occupied colour to
					// be right.
					landmarkMesh.sharedMesh = GetOccupiedMesh(lastMode);
					break;
				default:
					break;
			}
		}

		public Mesh GetOccupiedMesh(int mode) {
			// The cases 0, 1 and 2 follow the BadgeType order of player, enemy and ally. Any other
			// value falls back to the neutral mesh.
			switch (mode) {
				case 0:
					return factory.openLandmarkFactory.playerState;
				case 1:
					return factory.openLandmarkFactory.enemyState;
				case 2:
					return factory.openLandmarkFactory.allyState;
				default:
					return factory.openLandmarkFactory.neutralState;
			}
		}
		#endregion ILandmarkView

		#region IOccupiedForceView

		public void SetState(OccupiedForce state) { }

		#endregion IOccupiedForceView

		#region IRaidingPartiesView

		public void SetRaidCounter(int count) {
			raidCount = count;
			EvaluateDecoratorMesh();
		}
		#endregion IRaidingPartiesView

		#region IAvatarView

		public void SetAvatarName(string name) { }

		public void SetLevel(int level) { }

		public void SetAvatar(int level, int avatarId, int mode) {
			// For example, cached (0, 0, 1) followed by SetAvatar(0, 0, 1) changes nothing, while
			// SetAvatar(0, 0, 2) caches mode 2 and shows the ally occupied mesh.
			if (lastLevel != level || lastAvatar != avatarId || lastMode != mode) {
				lastLevel = level;
				lastAvatar = avatarId;
				lastMode = mode;
				switch (mode) {
					case (int)AvatarView.BadgeType.player:
						landmarkMesh.sharedMesh = GetOccupiedMesh(0);
						break;
					case (int)AvatarView.BadgeType.enemy:
						landmarkMesh.sharedMesh = GetOccupiedMesh(1);
						break;
					case (int)AvatarView.BadgeType.ally:
						landmarkMesh.sharedMesh = GetOccupiedMesh(2);
						break;
				}
			}
		}
		#endregion IAvatarView

		#region IAllianceView
		public void SetAlliance(PlayerAlliance alliance) {
			int mode;
			// Only PLAYER and ALLY get their own modes. NEUTRAL, ENEMY and any other value all
			// become enemy mode 1. The cached level and avatar are passed back unchanged, so only
			// the mode can trigger a redraw.
			if (alliance == PlayerAlliance.PLAYER) {
				mode = 0;
			} else if (alliance == PlayerAlliance.ALLY) {
				mode = (int)AvatarView.BadgeType.ally;
			} else {
				mode = (int)AvatarView.BadgeType.enemy;
			}
			SetAvatar(lastLevel, lastAvatar, mode);
		}
		#endregion IAllianceView
	}
}
