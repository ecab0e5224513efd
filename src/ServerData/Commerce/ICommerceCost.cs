/*
 * One cost entry that names a commerce item and holds a settable Amount, with an AmountChanged
 * event and a Clone method that returns another ICommerceCost.
 */
using System;

namespace ServerData.Commerce
{
	public interface ICommerceCost
	{
		event Action AmountChanged;

		ICommerceItem Item { get; }
		string Symbol { get; }
		string Name { get; }
		string Description { get; }
		ImageRef Icon { get; }

		int Amount { get; set; }
		int AmountPerPremiumCurrency { get; }

		ICommerceCost Clone();
	}
}
