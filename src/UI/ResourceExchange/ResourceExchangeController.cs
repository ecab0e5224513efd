/*
 * Connects the resource exchange model and view. Show has the model work out what is missing for
 * the given costs, then displays the exchange pairs and the total. ConfirmExchange asks to spend
 * premium currency if the character can afford the total, and otherwise opens the purchase popup
 * for it. ExchangeResources sends the request through the model.
 */
using System.Collections.Generic;
using ServerData.Commerce;
using UnityEngine.Events;

namespace UI.ResourceExchange
{
	public class ResourceExchangeController
	{
		private ResourceExchangeModel Model{get;set;}
		private ResourceExchangeView View{get;set;}

		public ResourceExchangeController(
			ResourceExchangeModel model, 
			ResourceExchangeView view)
		{
			Model = model;
			View = view;
		}
		
		public void Show(IList<ICommerceCost> costs, string actionContext = "")
		{
			Model.SetCosts(costs);
			View.ShowExchangePanel(Model.ResourceExchangePairs, Model.PreminumCurrecnyCost, actionContext);
		}

		public void Hide()
		{
			View.Hide();
		}

		public void ExchangeResources(NetMsg.CallbackDelegate onExchangeSuccess, NetMsg.CallbackDelegate onExchangeFailure)
		{
			Model.ExchangeResources(onExchangeSuccess, onExchangeFailure);
		}

		public void ConfirmExchange(UnityAction onExchangeConfirmed)
		{
			// The affordability check uses the total left by the last Show. Both branches pass
			// onExchangeConfirmed along.
			if(Model.CanAffordExchange)
			{
				PopupUtility.ShowUsePremiumCurrencyPopup(Model.PreminumCurrecnyCost, onExchangeConfirmed);
			}
			else
			{
				PopupUtility.ShowPurchasePopupPanel(Model.PreminumCurrecnyCost, onExchangeConfirmed);
			}
		}
	}
}
