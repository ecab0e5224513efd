using System.Collections.Generic;
using TalreRia;
using UnityEngine;
using VirtualList;

namespace Offers {
	public class CarouselList : MonoBehaviour, IListSource, IPrefabSource
	{
		public OffersDisplayPrefabGroup prefabGroup;
		public VirtualHorizontalList layoutList;
		/// <summary>
		/// Multiplier that fakes an endless list, e.g. 4 listings give 400 cells.
		/// </summary>
		public int bufferScaler = 100;

		private List<Listing> _listings;

		public int Count
		{
			get
			{
				if( _listings != null && _listings.Count > 0)
				{
					// We multiply the number of listings by the buffer scaler to simulate an infinite list.
					// This isn't optimal, but works.
					if( _listings.Count == 1 )
					{
						// If there is only one item, we don't want to scroll it.
						return 1;
					}
					else
					{
						// Cells past the real listings wrap back through GetIndexInRange.
						return _listings.Count * bufferScaler;
					}
				}
				return 0;
			}
		}

		public void SetItem( GameObject view, int index )
		{
			int indexInRange = GetIndexInRange( index );
			// Only the first offer of each listing is shown.
			view.GetComponent<OfferDisplay>().SetOffer( _listings[ indexInRange ], _listings[ indexInRange ].offers[ 0 ] );
		}

		public GameObject PrefabAt( int index )
		{
			int indexInRange = GetIndexInRange( index );
			// Each listing must provide a "render_component" entry naming its display prefab.
			string renderComponentName = _listings[ indexInRange ].clientData[ "render_component" ];
			return prefabGroup.GetOfferDisplayPrefab( renderComponentName ).gameObject;
		}

		public void SetOffers( List<Listing> listings )
		{
			_listings = listings;

			// One cell spans the whole viewport, so exactly one offer is visible at a time.
			layoutList.cellSize = layoutList.scrollRect.viewport.rect.width;
			int itemCount = Count;

			int scrollStartIndex = 0;
			if( itemCount > 1 )
			{
				// Starts mid-list so both directions can scroll; with 4 listings and 100 it starts
				// at 200, and 200 % 4 = 0 is the first listing.
				scrollStartIndex = _listings.Count * bufferScaler / 2;
			}

			layoutList.SetSourceAndCenterOn( this, scrollStartIndex );
		}

		public int GetIndexInRange(int index)
		{
			// We don't want a count of 0 to throw a divide by 0 error.
			if( _listings.Count <= 0 )
			{
				return 0;
			}
			else
			{
				// Maps a virtual cell to its listing, e.g. cell 203 with 4 listings is listing 3.
				return index % _listings.Count;
			}
		}

		/// <summary>
		/// Returns the virtual index among the laid-out cells whose centred position is nearest the
		/// current scroll.
		/// </summary>
		public int GetNearestIndex()
		{
			Vector2 pos = layoutList.scrollRect.content.anchoredPosition;
			float min = float.MaxValue;
			int minIndex = 0;
			for( int i = layoutList.StartIndex; i < layoutList.EndIndex; i++ )
			{
				float distance = Vector2.SqrMagnitude( pos - layoutList.GetCenteredScrollPosition( i ) );
				if( distance < min )
				{
					min = distance;
					minIndex = i;
				}
			}
			return minIndex;
		}
	}
}
