/*
 * Read-only buff description: identifier, name, description, bonus text and icon.
 */
using ServerData.Inventory;

namespace ServerData.Buffs
{
	public interface IBuff
	{
		int Id { get; }
		string Name { get; }
		string Description { get; }
		string Bonus { get; }
		ImageRef Icon { get; }
	}
}
