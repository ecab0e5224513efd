/*
 * Inventory item: an IItem that also has a held quantity and an expiration Timestamp.
 */
using static JsonSerializable;

using ServerData.Commerce;

namespace ServerData.Items
{
	public interface IInventoryItem : ISerializable, ISerializeIdentifiable, ICommerceItem, IItem
	{
		int	Quantity { get; }
		Timestamp Expiration { get; }
	}
}
