/*
 * Searches one named store for the offer that best covers a requested cost and exposes that offer
 * with its listing. Valid is true only when both were found.
 */
using TalreRia;
using ServerData.Commerce;
using UnityEngine;

namespace UI.PurchasePopup
{
	public class PurchasePopupModel
	{
		public ICommerceCost Purchase {get; private set;}
		public Listing Listing {get; private set;}
		public Offer Offer {get; private set;}
		public bool Valid => Listing != null && Offer != null;
		
		private readonly PlayerOffers _playerOffers;
		private readonly string _storeSymbol;

		public PurchasePopupModel(
			PlayerOffers playerOffers, 
			string storeSymbol)
		{
			_storeSymbol = storeSymbol;
			_playerOffers = playerOffers;
		}

		public void SetItem(ICommerceCost purchase)
		{
			Purchase = purchase;
			SetListingAndOffer(purchase);
		}

		void SetListingAndOffer(ICommerceCost purchase)
		{
			AssignSuitableListingWithOffer(purchase, _playerOffers.FindStore(_storeSymbol));
		}

		void AssignSuitableListingWithOffer(ICommerceCost purchase, Store store)
		{
			// Both are cleared first, so a failed search leaves Valid false instead of keeping the
			// previous match.
			Offer = null;
			Listing = null;
			
			if(store == null)
				return;
			
			var bestPrice = int.MaxValue;
			for (var i = 0; i < store.listings.Count; i++)
			{
				var l = store.listings[i];
                for (var j = 0; j < l.offers.Count; j++)
                {
                    var o = l.offers[j];
                    // Only offers that grant exactly one item qualify, and that item must match
                    // the requested symbol with a count at least the requested amount. The
                    // smallest such count wins. For example, needing 150 with offers granting 100,
                    // 200 and 500 picks 200. On a tie the first offer found is kept, because the
                    // comparison is strict.
                    if (o.obtain.Count == 1 &&
                        o.obtain[0].spec == purchase.Symbol &&
                        o.obtain[0].count >= purchase.Amount &&
                        o.obtain[0].count < bestPrice)
                    {
                        bestPrice = o.obtain[0].count;
                        Offer = o;
                        Listing = l;
                    }
                }
			}
		}
	}
}
