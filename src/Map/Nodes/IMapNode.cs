/*
 * Contract for objects bound to a tile's TileData, which can be set through the property or
 * through SetNode.
 */
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Nodes
{
	public interface IMapNode
	{
		TileData node { get; set; }
		void SetNode(TileData mapnode);
	}
}
