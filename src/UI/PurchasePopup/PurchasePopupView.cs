/*
 * Shows the purchase popup either with an offer display bound to a listing, offer and listener, or
 * without that display. The store button is shown in both cases. Hide turns off the button and the
 * popup.
 */
using Offers;
using UnityEngine;
using UnityEngine.UI;

namespace UI.PurchasePopup
{
	public class PurchasePopupView : MonoBehaviour
	{
		public OfferDisplay OfferView;
		public Button StoreButton;

		public void Show(
			TalreRia.Listing listing, 
			TalreRia.Offer offer,
			IPurchaseListener listener)
		{
			OfferView.gameObject.SetActive(true);
			OfferView.SetOffer(listing, offer, listener);
			StoreButton.gameObject.SetActive(true);
			
			gameObject.SetActive(true);
		}

		public void ShowEmpty()
		{
			OfferView.gameObject.SetActive(false);
			StoreButton.gameObject.SetActive(true);
			
			gameObject.SetActive(true);
		}
		
		public void Hide()
		{
			StoreButton.gameObject.SetActive(false);			
			gameObject.SetActive(false);
		}
	}
}
