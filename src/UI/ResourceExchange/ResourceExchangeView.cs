/*
 * Shows the exchange panel with one pooled display per pair under ExchangeDisplayRoot, plus the
 * total premium cost and the exchange button. Hide deactivates every child of the root rather than
 * destroying it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ServerData.Commerce;
using TMPro;

namespace UI.ResourceExchange
{
	public class ResourceExchangeView : MonoBehaviour
	{
		public TMP_Text HeaderText;
		public TMP_Text ActionText;
		public ExchangeResourcesDisplay ExchangeDisplayPrefab;
		public Transform ExchangeDisplayRoot;
		public CostItem TotalCostDisplay;
		public Button ExchangeButton;
		
		public void ShowExchangePanel(IList<ResourceExchangePair> exchangePairs, ICommerceCost premiumCost,  string actionContext = "")
		{
			HeaderText.text = "Missing Resources?";
			ActionText.text = actionContext;
			
			// New displays are added beside any already under the root. Only Hide turns old ones
			// off.
			for(int i = 0; i < exchangePairs.Count; i++)
			{
				ExchangeResourcesDisplay display = DisablePool.instance.Spawn(ExchangeDisplayPrefab.gameObject).GetComponent<ExchangeResourcesDisplay>();
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position.
				display.transform.SetParent(ExchangeDisplayRoot, false);
				display.SetCosts(exchangePairs[i].InputResource, exchangePairs[i].OutputResource);
			}
			
			TotalCostDisplay.Set(premiumCost, true);
			ExchangeButton.gameObject.SetActive(true);
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			ExchangeDisplayRoot.SetActiveAllChildren(false);
			ExchangeButton.gameObject.SetActive(false);
			gameObject.SetActive(false);
		}
	}
}
