/*
 * Pairs the premium currency cost to pay with the resource amount received for it.
 */
using ServerData.Commerce;

namespace UI.ResourceExchange
{
	public struct ResourceExchangePair
	{
		public ICommerceCost InputResource;
		public ICommerceCost OutputResource;

		public ResourceExchangePair(ICommerceCost inputResource, ICommerceCost outputResource)
		{
			InputResource = inputResource;
			OutputResource = outputResource;
		}
	}
}
