/*
 * Snaps a carousel list to whole items while and after the user drags it. While dragging,
 * SnappedIndex follows the nearest item. On release, a quick flick moves one item in the flick
 * direction; otherwise the list settles on the nearest item. MoveToIndex sets a target that Update
 * eases toward each frame, while SetToIndex jumps there at once. Every change to SnappedIndex
 * raises SnappedIndexChanged with the index wrapped into the listing range.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VirtualList;

namespace Offers {
	public class CarouselListSnapper : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
	{
		public Action<int> SnappedIndexChanged;
		public float transitionSpeed = 10f;
		/// <summary>
		/// Compared against a squared distance, so 0.5 means the container jumps to the target once
		/// it is within about 0.71 units.
		/// </summary>
		public float snapDistanceSquared = 0.5f;
		public CarouselList carouselList;

		private bool _isLerping = false;
		private Vector2 _lerpTarget = Vector2.zero;
		private float _startSwipeTime = 0;
		private Vector2 _startSwipePosition;
		private int _startSwipeIndex;

		/// <summary>
		/// Raw virtual-list index, which can exceed the listing count; only the event receives the
		/// wrapped value.
		/// </summary>
		private int _snappedIndex;

		public bool IsDragging
		{
			get; private set;
		}

		public ScrollRect Scroller { get { return carouselList.layoutList.scrollRect; } }

		public RectTransform Container { get { return carouselList.layoutList.scrollRect.content; } }

		public int SnappedIndex
		{
			get
			{
				return _snappedIndex;
			}
			private set
			{
				// The event fires only on an actual change, so repeated OnDrag calls with the same
				// nearest item raise nothing.
				if( _snappedIndex != value )
				{
					_snappedIndex = value;
					if( SnappedIndexChanged != null )
					{
						SnappedIndexChanged( carouselList.GetIndexInRange( _snappedIndex ) );
					}
				}
			}
		}

		public void OnBeginDrag( PointerEventData eventData )
		{
			// Stops any running snap so it does not pull against the finger.
			_isLerping = false;
			IsDragging = true;
			_startSwipePosition = eventData.position;
			_startSwipeTime = Time.time;
			_startSwipeIndex = SnappedIndex;
		}

		public void OnEndDrag( PointerEventData eventData )
		{
			int nearestIndex = carouselList.GetNearestIndex();

			IsDragging = false;

			// Flick test: the list is still nearest the starting item and was released less than
			// 0.1 seconds after the drag began.
			if( nearestIndex == _startSwipeIndex && Time.time - _startSwipeTime < 0.1f )
			{
				Vector2 dir = eventData.position - _startSwipePosition;
				// Dot product of the swipe direction with the scroll axis. Above 0.5 (within 60
				// degrees) moves to the previous item, and below -0.5 moves to the next. For
				// example, a rightward swipe on a horizontal list gives 1 and goes to SnappedIndex
				// - 1.
				float axisOrientation = Vector2.Dot( dir.normalized, Scroller.horizontal ? Vector2.right : Vector2.down );
				if( axisOrientation > 0.5f )
				{
					MoveToIndex( SnappedIndex - 1 );
					return;
				}
				else if( axisOrientation < -0.5f )
				{
					MoveToIndex( SnappedIndex + 1 );
					return;
				}
			}

			MoveToIndex( nearestIndex );
		}

		public void OnDrag( PointerEventData eventData )
		{
			SnappedIndex = carouselList.GetNearestIndex();
		}

		public void MoveToIndex( int index )
		{
			SnappedIndex = index;
			_isLerping = true;
			_lerpTarget = carouselList.layoutList.GetCenteredScrollPosition( index );
		}

		public void SetToIndex( int index )
		{
			SnappedIndex = index;
			SetToPosition( carouselList.layoutList.GetCenteredScrollPosition( index ) );
		}

		private void SetToPosition( Vector2 position )
		{
			Container.anchoredPosition = position;
			Scroller.velocity = Vector2.zero;
			_isLerping = false;
		}

		void Update()
		{
			if( _isLerping )
			{
				// Fraction of the remaining gap covered this frame, capped at 1. At speed 10 and
				// 60 fps, about 17% of the gap is closed each frame.
				float speed = Mathf.Min( transitionSpeed * Time.deltaTime, 1 );
				Container.anchoredPosition = Vector2.Lerp( Container.anchoredPosition, _lerpTarget, speed );
				if( Vector2.SqrMagnitude( Container.anchoredPosition - _lerpTarget ) < snapDistanceSquared )
				{
					Container.anchoredPosition = _lerpTarget;
					_isLerping = false;
					// Clearing velocity stops ScrollRect inertia from carrying the content away
					// from the snapped position.
					carouselList.layoutList.scrollRect.velocity = Vector2.zero;
				}
			}
		}
	}
}
