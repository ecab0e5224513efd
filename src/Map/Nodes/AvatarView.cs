/*
 * Fills an avatar display: text labels for the name and the level, and a badge mesh. The badge
 * mesh is fetched from a badge database by level, avatar id and one of three badge lists, and the
 * list is chosen by an integer mode.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

namespace Map.Nodes {
	public class AvatarView : MonoBehaviour, IAvatarView {
		/// <summary>
		/// The underlying values 0, 1 and 2 are the integer mode codes that SetAvatar here, and the
		/// combo views, compare against.
		/// </summary>
		public enum BadgeType {
			player,
			enemy,
			ally
		}

		public AvatarBadgeDataBase Badges;
		public MeshFilter BadgeMeshFilter;

		public TMP_Text AvatarNameLabel;
		public TMP_Text LevelLabel;

		public void SetAvatarName(string name) {
			AvatarNameLabel.text = name;
		}

		public void SetLevel(int level) {
			// The level is written as a bare number, with no prefix.
			LevelLabel.text = level.ToString();
		}

		/// <summary>
		/// The mode matches BadgeType values; the fetched badge mesh is assigned to BadgeMeshFilter, and
		/// unknown modes do nothing.
		/// </summary>
		public void SetAvatar(int level, int avatarId, int mode) {
			switch (mode) {
				case (int)BadgeType.player:
					BadgeMeshFilter.sharedMesh = Badges.GetBadgeMesh(level, avatarId, Badges.PlayerBadges);
					break;
				case (int)BadgeType.enemy:
					BadgeMeshFilter.sharedMesh = Badges.GetBadgeMesh(level, avatarId, Badges.EnemyBadges);
					break;
				case (int)BadgeType.ally:
					BadgeMeshFilter.sharedMesh = Badges.GetBadgeMesh(level, avatarId, Badges.AllyBadges);
					break;
			}
		}
	}
}
