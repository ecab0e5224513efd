/*
 * On wake, builds one offers controller for the "currency_store" listings and hands it to both the
 * view and the purchase panel; the controller is disposed when this object is destroyed.
 */
using UnityEngine;

namespace Offers {
	public class CurrencyOffersLoader : MonoBehaviour
	{
		public OffersPurchasePanel panel;
		public CurrencyOffersView view;

		private OffersController _controller;

		private void Awake()
		{
			_controller = new OffersController( Account.Instance.offers, "currency_store", view );
			view.controller = _controller;
			panel.CurrencyController = _controller;
		}

		private void OnDestroy()
		{
			_controller.Dispose();
		}
	}
}
