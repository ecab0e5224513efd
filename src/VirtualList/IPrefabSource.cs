/*
 * Declares a source that gives the prefab for a list index.
 */
using UnityEngine;

namespace VirtualList
{
	public interface IPrefabSource
	{
		GameObject PrefabAt(int index);
	}
}
