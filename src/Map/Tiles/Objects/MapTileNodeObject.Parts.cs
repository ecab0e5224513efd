using Map.Nodes;
using UnityEngine;

namespace Map.Tiles.Objects {
	public partial class MapTileNodeObject
	{
		/// <summary>
		/// Shows the tile's node on this object; SetTileData hands it every new tile data, and Hide
		/// clears it before the object goes back to the pool.
		/// </summary>
		public MapNodeController NodeController;

		/// <summary>
		/// Marks where the node is, for the HUD to switch on once the camera has brought the player
		/// to it.
		/// </summary>
		public GameObject LocationInd;
	}
}
