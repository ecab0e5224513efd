/*
 * Shows one of four inspector-assigned meshes on a single MeshFilter, picked by the PlayerAlliance
 * passed to SetAlliance.
 */
using UnityEngine;

namespace Map.Nodes {
	/// <summary>
	/// This class displays a different <seealso cref="Mesh"/> depending on the <seealso cref="PlayerAlliance"/>.
	/// </summary>
	public class AllianceMeshSwapView : MonoBehaviour, IAllianceView {
		public MeshFilter AllianceMeshFilter;
		public Mesh PlayerAllianceMesh;
		public Mesh NeutralAllianceMesh;
		public Mesh AllyAllianceMesh;
		public Mesh EnemyAllianceMesh;

		/// <summary>
		/// The mesh is assigned through sharedMesh. An alliance value outside the four cases leaves
		/// whatever mesh was last shown in place.
		/// </summary>
		public void SetAlliance(PlayerAlliance alliance) {
			switch (alliance) {
				case PlayerAlliance.PLAYER:
					AllianceMeshFilter.sharedMesh = PlayerAllianceMesh;
					break;

				case PlayerAlliance.NEUTRAL:
					AllianceMeshFilter.sharedMesh = NeutralAllianceMesh;
					break;

				case PlayerAlliance.ALLY:
					AllianceMeshFilter.sharedMesh = AllyAllianceMesh;
					break;

				case PlayerAlliance.ENEMY:
					AllianceMeshFilter.sharedMesh = EnemyAllianceMesh;
					break;

				default:
					break;
			}
		}

	}
}
