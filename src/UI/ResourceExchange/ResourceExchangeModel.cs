/*
 * For a set of costs, works out which resources the character lacks and how much of the Ammo
 * resource would buy them, then sends the request to obtain them. SetCosts must run before
 * CanAffordExchange or ExchangeResources, since both use the pairs and total it leaves behind.
 */
using System.Collections.Generic;
using ServerData.Commerce;

namespace UI.ResourceExchange
{
	public class ResourceExchangeModel
	{
		public ICommerceCost PreminumCurrecnyCost {get; private set;}
		
		public IList<ResourceExchangePair> ResourceExchangePairs {get; private set;}
		
		public bool CanAffordExchange => Character.CanAffordCost(PreminumCurrecnyCost);
		
		private Character Character	{get; set;}
		private GameData GameData {get; set;}

		public ResourceExchangeModel(Character character, GameData gameData)
		{
			Character = character;
			GameData = gameData;
			ResourceExchangePairs = new List<ResourceExchangePair>();
		}
		
		public void SetCosts(IList<ICommerceCost> costs)
		{
			// Cleared on each call so pairs from earlier costs don't carry over. A cost the
			// character already covers adds no pair.
			ResourceExchangePairs.Clear();
			int totalPremiumCost = 0;
			for (int i = 0; i < costs.Count; i++)
			{
				int costsInResource = Character.GetResourcesForCost(costs[i]);
				
				// Needing 500 while holding 320 gives a missing amount of 180. That amount is then
				// rounded up by the conversion utility before pricing, so the pair can grant more
				// than is strictly missing.
				if(costsInResource < costs[i].Amount)
				{
					ICommerceCost missingResource = new CommerceCost(costs[i].Item, costs[i].Amount - costsInResource);
					missingResource.Amount = CommerceConversionUtility.ToAmountRoundedUpToNearestPremiumCurrency(missingResource);
					int premiumCost = CommerceConversionUtility.ToPremiumCurrency(missingResource);

					ICommerceCost inputResource = new CommerceCost(GameData.GetResource(ResourceDescription.Type.Ammo), premiumCost);
					
					ResourceExchangePairs.Add(new ResourceExchangePair(inputResource, missingResource));
					totalPremiumCost += premiumCost;
				}
			}
			// The total is set even when nothing is missing, in which case it is zero.
			PreminumCurrecnyCost = new CommerceCost(GameData.GetResource(ResourceDescription.Type.Ammo), totalPremiumCost);
		}

		public void ExchangeResources(NetMsg.CallbackDelegate onExchangeSuccess, NetMsg.CallbackDelegate onExchangeFailure)
		{
			// Only the output side of each pair is sent; the input prices are not included.
			IList<ICommerceCost> outputResources = new List<ICommerceCost>();

			for(int i = 0; i < ResourceExchangePairs.Count; i++)
			{
				outputResources.Add(ResourceExchangePairs[i].OutputResource);
			}
			
			ItemMessages.ExchangeResources(outputResources, onExchangeSuccess, onExchangeFailure);
		}
	}
}
