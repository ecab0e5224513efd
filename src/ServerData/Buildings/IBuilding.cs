/*
 * Contract for a serializable building that covers identity and descriptor lookups, level and
 * power, plot placement, upgrade and production status checks, builder and production timers,
 * instant and free actions, and the UnityAction to run for the building's own action.
 */
using System;
using AlvaTra;
using static JsonSerializable;
using ServerData.Inventory;
using UnityEngine.Events;

namespace ServerData.Buildings
{
	public interface IBuilding : ISerializable, ISerializeIdentifiable
	{
		int Id();
		int DescId();
		int Level();
		int Power();
		int GetBuildingNotifications();

		string Symbol();
		string ActionText();

		ImageRef ActionIcon();
		ImageRef BuildingIcon();

		BuildingType Type();
		BuildingDesc Desc();
		/// <summary>
		/// Descriptor entries for the current level and for the next level, which pair with
		/// IsMaxLevel and the upgrade checks below.
		/// </summary>
		BuildingDesc.Level CurrentDescLevel();
		BuildingDesc.Level NextDescLevel();
		PlotInfo GetPlotInfo();

		bool CanBuildOrUpgrade();
		bool IsReadyToUpgrade();

		bool IsUpgrading();
		bool IsProducing();
		bool IsPlotRevertable();
		bool IsInPlot();

		bool HasTimer();
		bool HasBuildingAction();
		bool ShouldFreeCompleteBuildingUpgrade();
		bool ShouldAutoCompleteBuildingUpgrade();
		bool ShouldAutoCompleteBuildingAction();
		bool IsMaxLevel();

		void InstantAction();
		void FreeAction();

		Timer GetBuilderTimer();
		Timer GetProductionTimer();
		Timer GetTimer();

		BuildingState GetBuildingState();
		UnityAction GetBuildingAction();

		string LevelPrefab();
	}
}
