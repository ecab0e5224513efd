/*
 * Declares a list data source that gives its item count and fills a view at an index.
 */
using UnityEngine;

namespace VirtualList
{
	public interface IListSource
	{
		int Count { get; }

		void SetItem(GameObject view, int index);
	}
}
