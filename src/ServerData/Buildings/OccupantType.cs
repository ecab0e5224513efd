/*
 * Occupant kinds, survivor or council, with zero meaning Invalid.
 */
namespace ServerData.Buildings
{
	public enum OccupantType
	{
		Invalid = 0,
		Survivor = 1,
		Council = 2,
	}
}
