/*
 * On Awake it builds the popup model over the account's offers in the "currency_store" store. It
 * then wraps that model and the view in a controller and hands the controller to the panel.
 */
using UnityEngine;

namespace UI.PurchasePopup
{
	public class PurchasePopupLoader : MonoBehaviour
	{
		public PurchasePopupView View;
		public PurchasePopupPanel Panel;

		public PurchasePopupController Controller {get; set;}
		public PurchasePopupModel Model {get; set;}
		
        private void Awake()
        {
			Model = new PurchasePopupModel(Account.Instance.offers, "currency_store");
			Controller = new PurchasePopupController(Model, View);
			Panel.PurchaseController = Controller;
        }
	}
}
