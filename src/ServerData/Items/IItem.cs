/*
 * Commerce item that also has an archetype id and an ItemType.
 */
using static JsonSerializable;

using ServerData.Commerce;

namespace ServerData.Items
{
	public interface IItem : ISerializable, ISerializeIdentifiable, ICommerceItem
	{
		int ArchetypeId { get; }
		ItemType Type { get; }
	}
}
