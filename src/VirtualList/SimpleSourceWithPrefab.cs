using System.Collections.Generic;
using UnityEngine;

namespace VirtualList
{
	/// <summary>
	/// A SimpleSource whose every item uses the given view prefab instead of the list's own.
	/// </summary>
	public class SimpleSourceWithPrefab<TData, TView> : SimpleSource<TData, TView>, IPrefabSource where TView : IViewFor<TData>
	{
		private GameObject _prefab;

		public SimpleSourceWithPrefab(List<TData> items, GameObject prefab) : base(items)
		{
			_prefab = prefab;
		}

		public GameObject PrefabAt(int index)
		{
			return _prefab;
		}
	}
}
