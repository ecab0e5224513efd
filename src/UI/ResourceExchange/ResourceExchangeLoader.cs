/*
 * On Awake it builds the exchange model from the current character and game data. It then creates
 * the controller with the view and gives that controller to the purchase panel.
 */
using UnityEngine;

namespace UI.ResourceExchange
{
	public class ResourceExchangeLoader : MonoBehaviour
	{
		public ResourceExchangeView View;
		public PurchasePopupPanel PurchasePanel;

		public ResourceExchangeModel Model {get; private set;}
		public ResourceExchangeController Controller {get; private set;}

		private void Awake()
		{
			Model = new ResourceExchangeModel(Character.Instance, GameData.Instance);
			Controller = new ResourceExchangeController(Model, View);
			
			PurchasePanel.ExchangeController = Controller;
		}
	}
}
