/*
 * Item categories with explicit numeric values that the trailing comments repeat; Invalid is 0 and
 * the others run from 1 to 7.
 */
namespace ServerData.Items
{
	public enum ItemType
	{
		Invalid = 0,                      // 0
		Manual = 1,                       // 1
		TimerSpeedup = 2,                 // 2
		MarchSpeedBoost = 3,              // 3
		RaidingPartyRecall = 4,			  // 4
		Teleport = 5,					  // 5
		ResourceCrate = 6,                // 6
		PeaceShield = 7,				  // 7
	}
}
