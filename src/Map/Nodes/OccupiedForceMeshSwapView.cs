/*
 * Swaps the occupation icon's mesh by occupying force and hides the icon when the node is
 * unoccupied.
 */
using UnityEngine;

namespace Map.Nodes {
	/// <summary>
	/// Simple IOccupiedForceView implementation that swaps the occupied icon mesh depending on which force
	/// occupies the node, and hides the icon if the node is unoccupied.
	/// </summary>
	public class OccupiedForceMeshSwapView : MonoBehaviour, IOccupiedForceView {
		[Header("Occupation Icon")]
		[Validation.Required(1, "MapNode must have an Occupied Icon", false, false)] public MeshFilter OccupiedIcon;
		private GameObject occupiedIconGameObject;

		[Space(15)]
		[Validation.Required(1, "MapNode must have an Occupied Mesh", false, false)] public Mesh EnemyOccupiedMesh;
		[Validation.Required(1, "MapNode must have an Occupied Mesh", false, false)] public Mesh AllyOccupiedMesh;
		[Validation.Required(1, "MapNode must have an Occupied Mesh", false, false)] public Mesh PlayerOccupiedMesh;

		public void SetState(OccupiedForce state) {
			// NONE hides the icon and returns at once. PLAYER, ALLY and ENEMY set their mesh and
			// then show the icon. Any other value skips the mesh swap but still shows the icon
			// with its previous mesh.
			switch (state) {
				case OccupiedForce.NONE:
					if (occupiedIconGameObject == null) {
						// The icon's GameObject is cached on first use, whichever branch reaches
						// it first.
						occupiedIconGameObject = OccupiedIcon.gameObject;
					}
					occupiedIconGameObject.SetActive(false);
					return;

				case OccupiedForce.PLAYER:
					SetOccupiedForceMesh(PlayerOccupiedMesh);
					break;

				case OccupiedForce.ALLY:
					SetOccupiedForceMesh(AllyOccupiedMesh);
					break;

				case OccupiedForce.ENEMY:
					SetOccupiedForceMesh(EnemyOccupiedMesh);
					break;
			}

			if (occupiedIconGameObject == null) {
				occupiedIconGameObject = OccupiedIcon.gameObject;
			}

			occupiedIconGameObject.SetActive(true);
		}

		private void SetOccupiedForceMesh(Mesh m) {
			OccupiedIcon.sharedMesh = m;
		}
	}
}
