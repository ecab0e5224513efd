/*
 * Anything on the map with a world position that can be selected and deselected.
 */
using Map.Tiles;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;
using UnityEngine;

namespace Map.Tiles.Objects
{
	public interface IMapSelectableObject
	{
		Vector3 Position { get; }
		void Select();
		void Deselect();
	}
}
