using System;
using System.Collections.Generic;
using TalreRia;

namespace Offers {
	/// <summary>
	/// Connects one store of the player's offers to its view. The listings are read from the
	/// offers each time, since every offers reply rebuilds the stores.
	/// </summary>
	public class OffersController : IDisposable
	{
		private readonly PlayerOffers _playerOffers;
		private readonly string _storeName;
		private readonly IOffersView _view;

		public OffersController( PlayerOffers playerOffers, string storeName, CurrencyOffersView view )
		{
			_playerOffers = playerOffers;
			_storeName = storeName;
			_view = view;

			// Removed in Dispose.
			PurchaseDelegate.PurchaseSuccessful += OnPurchaseSuccessful;
		}

		/// <summary>
		/// Null while the player has no store of this name.
		/// </summary>
		public IList<Listing> Listings
		{
			get
			{
				Store store = _playerOffers.FindStore( _storeName );
				return store != null ? store.listings : null;
			}
		}

		public void ShowView()
		{
			_view.Show();
		}

		public void HideView()
		{
			_view.Hide();
		}

		public void Dispose()
		{
			PurchaseDelegate.PurchaseSuccessful -= OnPurchaseSuccessful;
		}

		/// <summary>
		/// A purchase can use up or change offers, so they are fetched again and the view redrawn
		/// from the new listings.
		/// </summary>
		private void OnPurchaseSuccessful( PaymentTransaction paymentTransaction )
		{
			CommerceMessages.ActiveOffers( OnOffersRefreshed, ErrorPanel.DoStandardError );
		}

		private void OnOffersRefreshed( NetMsg.Response response )
		{
			_view.UpdateDisplay();
		}
	}
}
