/*
 * Selectable map object that also exposes the tile data and the node data beneath it.
 */
using Map.Tiles;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Tiles.Objects
{
	public interface IMapSelectableNodeObject : IMapSelectableObject
	{
		ITileData TileData { get; }
		INodeData Node { get; }
	}
}
