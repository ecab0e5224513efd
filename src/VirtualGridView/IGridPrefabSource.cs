/*
 * Declares a source that gives the prefab for a two-dimensional grid index.
 */
using UnityEngine;

namespace VirtualGridView
{
	public interface IGridPrefabSource
	{
		GameObject PrefabAt (IntVector2 index);
	}
}
