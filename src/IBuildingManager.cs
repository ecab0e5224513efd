/// <summary>
/// This delegate will get called when any of the buildings have been changed
/// on the server and new data is available.
/// </summary>
using System.Collections.Generic;
using ServerData.Buildings;

/// <summary>
/// The handler receives the manager that raised the update.
/// </summary>
public delegate void BuildingManagerHandler(IBuildingManager manager);

/// <summary>
/// Exposes the building list, lookups by symbol or id, and typed accessors for specific buildings.
/// </summary>
public interface IBuildingManager
{
	event BuildingManagerHandler BuildingManagerUpdated;
	IList<IBuilding> Buildings { get; }

	int NumberOfBuildings(string symbol);

	/// <summary>
	/// The building is passed by ref, and the bool return reports the lookup result.
	/// </summary>
	bool TryGetBuilding(string symbol, ref IBuilding building);

	bool TryGetBuilding(int buildingId, ref IBuilding building);

	IBuilding GetBuilding(int id);

	BuildingState GetBuildingState(int id);

	RV RV();
	IntelRecruitment IntelRecruitment();
	CouncilManagement CouncilManagement();
	SurvivorManagement SurvivorManagement();
	TrainingGrounds TrainingGrounds();
	Hospital Hospital();
	ResourceProtection ResourceProtection();
}
