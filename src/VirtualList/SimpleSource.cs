using System.Collections.Generic;
using UnityEngine;

namespace VirtualList
{
	/// <summary>
	/// Serves a list of values, binding each to the TView on its view through IViewFor&lt;TData&gt;.
	/// The views come from the list's own prefab. The list is read live, so changes to it show after
	/// the virtual list is invalidated.
	/// </summary>
	public class SimpleSource<TData, TView> : IListSource where TView : IViewFor<TData>
	{
		private IList<TData> _items;

		public SimpleSource(IList<TData> items)
		{
			_items = items;
		}

		public int Count
		{
			get { return _items != null ? _items.Count : 0; }
		}

		public void SetItem(GameObject view, int index)
		{
			view.GetComponent<TView>().Set(_items[index]);
		}
	}
}
