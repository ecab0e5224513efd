/*
 * Building categories with fixed numeric values; Invalid is 0, no member uses 1, and the others
 * run from 2 to 13.
 */
namespace ServerData.Buildings
{
	public enum BuildingType
	{
		Invalid = 0,
		RV = 2,
		Training = 3,
		Hospital = 4,
		FoodProduction = 5,
		ScrapProduction = 6,
		IntelRecruitment = 7,
		SurvivorManagement = 8,
		CouncilManagement = 9,
		ResourceProtection = 10,
		EmptyPlot = 11,
		FuelProduction = 12,
		LumberProduction = 13,
	}
}
