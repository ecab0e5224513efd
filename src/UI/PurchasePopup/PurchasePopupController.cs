/*
 * Connects the purchase popup model and view. ShowPurchase has the model pick an offer for the
 * requested cost and shows it. When nothing matches, it shows the empty state with only the store
 * button.
 */
using ServerData.Commerce;

namespace UI.PurchasePopup
{
	public class PurchasePopupController
	{
		private PurchasePopupModel Model{get;set;}
		private PurchasePopupView View{get;set;}

		public PurchasePopupController(
			PurchasePopupModel model, 
			PurchasePopupView view)
		{
			Model = model;
			View = view;
		}
		
		public void ShowPurchase(ICommerceCost requestedCost, IPurchaseListener listener)
		{
			Model.SetItem(requestedCost);
            if (Model.Valid)
            {
                View.Show(Model.Listing, Model.Offer, listener);
            }
            else
            {
                View.ShowEmpty();
            }
		}

		public void Hide()
		{
			View.Hide();
		}
	}
}
