/*
 * Kinds of wellness points, XP or health, with zero meaning Invalid.
 */
namespace ServerData.Buildings
{
	public enum WellnessPointsType
	{
		Invalid = 0,
		Xp = 1,
		Health = 2,
	}
}
