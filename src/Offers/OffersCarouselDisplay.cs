/*
 * Ties a carousel list, its snapper and a row of pips together. SetOffers fills the list and jumps
 * to its centred item. The snapper's index changes move the current pip, and Update advances one
 * item every ten seconds unless the user is dragging.
 */
using TalreRia;
using UnityEngine;

namespace Offers {
	public class OffersCarouselDisplay : MonoBehaviour
	{
		public PipDisplay pipDisplay;
		public CarouselList carouselList;
		public CarouselListSnapper carouselSnapper;
		private float _timer;
		/// <summary>
		/// Seconds between automatic advances; dragging resets the count, so the wait starts again
		/// after release.
		/// </summary>
		private float _changeTime = 10;

		private void Awake()
		{
			carouselSnapper.SnappedIndexChanged += OnOfferIndexChanged;
		}

		private void OnDestroy()
		{
			carouselSnapper.SnappedIndexChanged -= OnOfferIndexChanged;
		}

		private void OnOfferIndexChanged( int newIndex )
		{
			pipDisplay.SetCurrentIndex( newIndex );
		}

		public void SetOffers( System.Collections.Generic.List<Listing> listings )
		{
			carouselList.SetOffers( listings );
			carouselSnapper.SetToIndex( carouselList.GetNearestIndex() );
			pipDisplay.SetPipCount( listings.Count );
			pipDisplay.SetCurrentIndex( 0 );
		}

		private void Update()
		{
			if( !carouselSnapper.IsDragging )
			{
				_timer += Time.deltaTime;
				if(_timer >= _changeTime)
				{
					_timer = 0;
					NextItem();
				}
			}
			else
			{
				_timer = 0;
			}
		}

		private void NextItem()
		{
			// No wrapping is needed here: the list holds bufferScaler times the listing count and
			// wraps indices when filling items.
			carouselSnapper.MoveToIndex( carouselSnapper.SnappedIndex + 1 );
		}
	}
}
