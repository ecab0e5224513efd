/*
 * Single view component for a player-held tile. It shows avatar name and level labels, and a badge
 * mesh fetched from the factory's badge database by level, avatar id and mode. A decorator mesh
 * shows either a peace shield or incoming raids. SetAlliance converts an alliance into a badge
 * mode and calls SetAvatar with the cached level and avatar, and the badge is only refetched when
 * level, avatar or mode changes. SetRaidCounter and SetProtectedUntil only store their state and
 * call EvaluateDecoratorMesh, which picks the decorator from both. The occupied-force setter does
 * nothing.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace Map.Nodes {
	public class PlayerNode_ComboView : MonoBehaviour, IAllianceView, IAvatarView, IOccupiedForceView, IPeaceShieldView, IRaidingPartiesView {
		[Header("Mesh Pointer")]
		public MeshFilter NodeMesh;

		public NodeObjectFactoryConfig factory;

		[Header("Avatar View Pointers")]
		public TMP_Text AvatarNameLabel;

		public TMP_Text LevelLabel;

		[Header("Decorator Pointer")]
		public MeshFilter DecoratorMesh;

		private GameObject DecoratorObject;

		public TMP_Text RaidCount;
		/// <summary>
		/// These caches start at 0, and 0 is also the player mode. A first call of SetAvatar(0, 0,
		/// 0) matches them and fetches no badge.
		/// </summary>
		private int lastLevel;
		private int lastAvatar;
		private int lastMode;
		private int raidCount;
		private bool isProtected;
		/// <summary>
		/// Holds the active protection end time. It is only written when the time is still in the
		/// future.
		/// </summary>
		private Timestamp protectedUntil;

		private Coroutine timerCoroutine;

		//evaluate whether or not to highlight
		public void EvaluateDecoratorMesh() {
			// An active shield takes priority. With protection and 3 incoming raids, the shield
			// mesh shows and the count text stays blank.
			if (isProtected) {
				SetDecoratorMesh(true);
				if (DecoratorMesh != null) {
					DecoratorMesh.sharedMesh = factory.peaceShield;
				}
				if (RaidCount != null) {
					RaidCount.text = string.Empty;
				}
			} else if (raidCount > 0) {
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
			// The decorator's GameObject is cached on first use. Without a DecoratorMesh, nothing
			// is toggled.
			if (DecoratorObject == null && DecoratorMesh != null) {
				DecoratorObject = DecoratorMesh.gameObject;
			}
			if (DecoratorMesh != null) {
				DecoratorObject.SetActive(on);
			}
		}

		#region IAvatarView

		public void SetAvatarName(string name) {
			AvatarNameLabel.text = name;
		}

		public void SetLevel(int level) {
			LevelLabel.text = level.ToString();
		}

		public void SetAvatar(int level, int avatarId, int mode) {
			// For example, cached (5, 2, 1) with SetAvatar(5, 2, 2) refetches from the ally badge
			// list. The same call repeated does nothing.
			if (lastLevel != level || lastAvatar != avatarId || lastMode != mode) {
				lastLevel = level;
				lastAvatar = avatarId;
				lastMode = mode;
				// Unknown modes update the caches but leave the current badge mesh in place.
				switch (mode) {
					case (int)AvatarView.BadgeType.player:
						NodeMesh.sharedMesh = factory.avatarBadges.GetBadgeMesh(level, avatarId, factory.avatarBadges.PlayerBadges);
						break;
					case (int)AvatarView.BadgeType.enemy:
						NodeMesh.sharedMesh = factory.avatarBadges.GetBadgeMesh(level, avatarId, factory.avatarBadges.EnemyBadges);
						break;
					case (int)AvatarView.BadgeType.ally:
						NodeMesh.sharedMesh = factory.avatarBadges.GetBadgeMesh(level, avatarId, factory.avatarBadges.AllyBadges);
						break;
				}
			}
		}
		#endregion IAvatarView

		#region IAllianceView
		public void SetAlliance(PlayerAlliance alliance) {
			int mode;
			if (alliance == PlayerAlliance.PLAYER) {
				// Only PLAYER and ALLY get their own badge lists. NEUTRAL, ENEMY and any other
				// value use the enemy list.
				mode = 0;
			} else if (alliance == PlayerAlliance.ALLY) {
				mode = (int)AvatarView.BadgeType.ally;
			} else {
				mode = (int)AvatarView.BadgeType.enemy;
			}
			SetAvatar(lastLevel, lastAvatar, mode);
		}
		#endregion IAllianceView

		#region IOccupiedForceView

		public void SetState(OccupiedForce state) { }

		#endregion IOccupiedForceView

		#region IRaidingPartiesView

		public void SetRaidCounter(int count) {
			raidCount = count;
			EvaluateDecoratorMesh();
		}
		#endregion IRaidingPartiesView

		#region IPeaceShieldView

		public void SetProtectedUntil(Timestamp t) {
			// A time already reached turns protection off and redraws at once. An earlier pending
			// wait is not stopped in this branch.
			if (t.SecondsFromNow <= 0) {
				isProtected = false;
				EvaluateDecoratorMesh();
			} else {
				isProtected = true;
				protectedUntil = t;
				EvaluateDecoratorMesh();

				if (timerCoroutine != null) {
					// The previous wait is stopped, so only the latest expiry can clear the
					// shield.
					StopCoroutine(timerCoroutine);
				}
				timerCoroutine = StartCoroutine(WaitAndDisablePeaceShield(protectedUntil.SecondsFromNow));
			}
		}

		public IEnumerator WaitAndDisablePeaceShield(float delay) {
			// After the real-time delay the shield is cleared, and the raid decorator shows again
			// if raids are still counted.
			yield return new WaitForSecondsRealtime(delay);
			isProtected = false;
			EvaluateDecoratorMesh();
		}

		#endregion IPeaceShieldView
	}
}
