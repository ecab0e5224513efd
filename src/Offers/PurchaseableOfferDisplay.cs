using TalreRia;
using TMPro;
using UnityEngine.UI;

namespace Offers {
	/// <summary>
	/// An offer display that can also buy its offer with real money through the device's store.
	/// The listener, when one is given, hears how the purchase ended.
	/// </summary>
	public abstract class PurchaseableOfferDisplay : OfferDisplay
	{
		public Button buyButton;
		public TMP_Text buttonText;

		private IPurchaseListener _purchaseListener;

		/// <summary>
		/// Layouts without a buy button, such as the carousel cards, leave it unassigned.
		/// </summary>
		public override void SetOffer( Listing listing, Offer offer, IPurchaseListener purchaseListener = null )
		{
			base.SetOffer( listing, offer, purchaseListener );
			_purchaseListener = purchaseListener;

			if( buyButton != null )
			{
				buttonText.text = offer.buttonText;
				// Pooled cells keep their listeners, so the old one is removed before it is added.
				buyButton.onClick.RemoveListener( OnBuyPressed );
				buyButton.onClick.AddListener( OnBuyPressed );
			}
		}

		/// <summary>
		/// The server is told first which listing and offer the payment is for; then the store takes
		/// the payment for the offer's price symbol. The UI stays locked until the purchase ends.
		/// </summary>
		private void OnBuyPressed()
		{
			UIMgr.Instance.IsUILocked = true;
			PurchaseDelegate.InitateOfferPurchaseRequest( _listing.symbol, _offer.symbol, OnOfferPurchaseRequested, OnOfferPurchaseRequestFailed );
		}

		private void OnOfferPurchaseRequested( string offerSymbol )
		{
			PurchaseDelegate.startPurchase( this, _offer.price.symbol, OnPurchaseSuccess, OnPurchaseError, OnPurchaseCancelled, OnPurchaseDelayed );
		}

		private void OnOfferPurchaseRequestFailed( string offerSymbol, NetMsg.Response response )
		{
			ErrorPanel.DoStandardErrorUnlockUI( response );
		}

		private void OnPurchaseSuccess()
		{
			UIMgr.Instance.IsUILocked = false;
			if( _purchaseListener != null )
			{
				_purchaseListener.OnSuccess();
			}
		}

		private void OnPurchaseError( ErrorCode errorCode )
		{
			UIMgr.Instance.IsUILocked = false;
			if( _purchaseListener != null )
			{
				_purchaseListener.OnError( errorCode );
			}
		}

		private void OnPurchaseCancelled()
		{
			UIMgr.Instance.IsUILocked = false;
			if( _purchaseListener != null )
			{
				_purchaseListener.OnCancelled();
			}
		}

		/// <summary>
		/// A delayed purchase finishes later, outside this display, so the UI is freed now.
		/// </summary>
		private void OnPurchaseDelayed()
		{
			UIMgr.Instance.IsUILocked = false;
			if( _purchaseListener != null )
			{
				_purchaseListener.OnDelayed();
			}
		}
	}
}
