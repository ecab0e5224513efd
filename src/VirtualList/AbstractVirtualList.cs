using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VirtualList
{
	/// <summary>
	/// A scroll list that keeps views only for the items whose cells fall inside the viewport. Views
	/// come from the source's prefab for that index, or from this list's prefab, through the
	/// DisablePool, and the source binds each one. Subclasses size the content and place the cells.
	/// A viewport with no size yet (no layout has run) counts as showing every item.
	/// </summary>
	public abstract class AbstractVirtualList : MonoBehaviour
	{
		public ScrollRect scrollRect;
		[Tooltip("The view prefab for every item, used when the source is not an IPrefabSource")]
		public GameObject prefab;

		private IListSource _source;
		private Dictionary<int, GameObject> _views = new Dictionary<int, GameObject>();
		private List<int> _leaving = new List<int>();
		private Rect _lastWindow;

		/// <summary>
		/// First bound item index.
		/// </summary>
		public int StartIndex { get; private set; }

		/// <summary>
		/// One past the last bound item index.
		/// </summary>
		public int EndIndex { get; private set; }

		/// <summary>
		/// The scroll rect's viewport, or the scroll rect itself when it names none.
		/// </summary>
		public RectTransform Viewport
		{
			get { return scrollRect.viewport != null ? scrollRect.viewport : scrollRect.transform as RectTransform; }
		}

		public int ItemCount()
		{
			return _source != null ? _source.Count : 0;
		}

		public void SetSource(IListSource source)
		{
			Clear();
			_source = source;
			Invalidate();
		}

		/// <summary>
		/// Sets the source and scrolls so the item at index sits in the middle of the viewport.
		/// </summary>
		public void SetSourceAndCenterOn(IListSource source, int index)
		{
			Clear();
			_source = source;
			OnInvalidate();
			scrollRect.content.anchoredPosition = GetCenteredScrollPosition(index);
			Invalidate();
		}

		/// <summary>
		/// Drops the source and returns every view to the pool.
		/// </summary>
		public void Clear()
		{
			_source = null;
			RecycleAll();
			OnInvalidate();
		}

		/// <summary>
		/// Resizes the content for the current item count and binds every visible item again, for
		/// when the source's data changed.
		/// </summary>
		public void Invalidate()
		{
			OnInvalidate();
			RecycleAll();
			UpdateVisibleItems();
		}

		/// <summary>
		/// Sizes the content for ItemCount items.
		/// </summary>
		protected abstract void OnInvalidate();

		/// <summary>
		/// Parents the cell under the content and places it for the item at index.
		/// </summary>
		protected abstract void PositionCell(GameObject cell, int index);

		/// <summary>
		/// The first and last item indices whose cells touch the window (the scrolled part of the
		/// content, y downward from its top), before clamping to the item range.
		/// </summary>
		protected abstract Vector2 CalculateRawIndices(Rect window);

		/// <summary>
		/// The content anchoredPosition that puts the item at index in the middle of the viewport.
		/// </summary>
		public abstract Vector2 GetCenteredScrollPosition(int index);

		/// <summary>
		/// Scrolling moves the content; the visible items follow once it has moved.
		/// </summary>
		private void LateUpdate()
		{
			if (_source != null && !CurrentWindow().Equals(_lastWindow))
			{
				UpdateVisibleItems();
			}
		}

		/// <summary>
		/// Content scrolled right has a negative x and content scrolled down a positive y, so the
		/// window starts at (-x, y).
		/// </summary>
		private Rect CurrentWindow()
		{
			Vector2 position = scrollRect.content.anchoredPosition;
			Rect viewRect = Viewport.rect;
			return new Rect(-position.x, position.y, viewRect.width, viewRect.height);
		}

		private void UpdateVisibleItems()
		{
			Rect window = CurrentWindow();
			_lastWindow = window;

			int count = ItemCount();
			int start = 0;
			int end = count;
			if (window.width > 0 && window.height > 0)
			{
				Vector2 raw = CalculateRawIndices(window);
				start = Mathf.Clamp((int)raw.x, 0, count);
				end = Mathf.Clamp((int)raw.y + 1, start, count);
			}

			_leaving.Clear();
			foreach (KeyValuePair<int, GameObject> view in _views)
			{
				if (view.Key < start || view.Key >= end)
				{
					_leaving.Add(view.Key);
				}
			}
			for (int i = 0; i < _leaving.Count; i++)
			{
				DisablePool.instance.Recycle(_views[_leaving[i]]);
				_views.Remove(_leaving[i]);
			}

			StartIndex = start;
			EndIndex = end;
			for (int i = start; i < end; i++)
			{
				if (!_views.ContainsKey(i))
				{
					_views[i] = CreateView(i);
				}
			}
		}

		private GameObject CreateView(int index)
		{
			IPrefabSource prefabSource = _source as IPrefabSource;
			GameObject viewPrefab = prefabSource != null ? prefabSource.PrefabAt(index) : prefab;

			GameObject view = DisablePool.instance.Spawn(viewPrefab);
			PositionCell(view, index);
			_source.SetItem(view, index);
			return view;
		}

		private void RecycleAll()
		{
			foreach (GameObject view in _views.Values)
			{
				DisablePool.instance.Recycle(view);
			}
			_views.Clear();
			StartIndex = 0;
			EndIndex = 0;
		}
	}
}
