/*
 * Declares a grid data source that gives its size and fills a view at an index.
 */
using UnityEngine;

namespace VirtualGridView
{
	public interface IGridSource
	{
		IntVector2 GridSize();

		void SetItem(GameObject view, IntVector2 index);
	}
}
