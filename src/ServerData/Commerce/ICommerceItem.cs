/*
 * Serializable commerce item with a symbol, name, description, icon and an amount per premium
 * currency.
 */
using static JsonSerializable;

namespace ServerData.Commerce
{
	public interface ICommerceItem : ISerializable, ISerializeIdentifiable
	{
		string Symbol { get; }
		string Name { get; }
		string Description { get; }
		ImageRef Icon { get; }

		int AmountPerPremiumCurrency { get; }
	}
}
