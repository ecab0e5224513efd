/*
 * Handles the go-to for a building-upgrade requirement. The symbol, building id, level and
 * quantity come from Serialize, and the action returned by GetGotoAction picks one building or
 * empty plot and hands it to BuildingManager.GoTo.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using ServerData.Buildings;
using Core.Utility.GameEvents;
using ServerData.Map.Nodes;
using ServerData.Map.Tiles;

public class BuildingUpgradeGoToParams : GoToParams
{
	public string symbol;

	public int buildingId;

	public int quantity;

	public int level;

	public BuildingUpgradeGoToParams()
	{
	}

	public override void Serialize (JsonSerializable.IStreamSerializer s)
	{
		base.Serialize (s);
		s.Serialize ("symbol", ref this.symbol);
		s.Serialize ("building_id", ref this.buildingId);
		s.Serialize ("level", ref this.level);
		s.Serialize ("quantity", ref this.quantity);
	}

	public override UnityAction GetGotoAction ()
	{
		return new UnityAction (this.LaunchBaseViewAndUI);
	}

	public void LaunchBaseViewAndUI ()
	{
		IBuilding foundBuilding = null;
		Character character = Character.Instance;
		IBuilding[] buildings = character.BuildingManager.BuildingsFor (this.symbol);
		
		// If fewer buildings of this symbol exist than the required quantity, e.g. quantity 2 with
		// one built, the search turns to plots so another one can be placed. It takes the first
		// empty plot from the first plot owner that accepts the symbol.
		if (buildings.Length == 0 || buildings.Length < quantity)
		{
			IList<IPlattleOwner> buildingPlots = character.BuildingManager.GetBuildings<IPlattleOwner> ();
			for (int i = 0; i < buildingPlots.Count; i++)
			{
				Plattle plots = buildingPlots [i].Plattle;
				if (plots.ValidBuildingForPlots (this.symbol))
				{
					int? plotID = plots.FirstAvailableEmptyPlot ();
					if (plotID.HasValue)
					{
						foundBuilding = character.BuildingManager.GetBuilding (plotID.Value);
						break;
					}
				}
			}
		}
		else
		{
			for (int i = 0; i < buildings.Length; i++)
			{
				// Otherwise it takes the first building below the target level; the null check
				// keeps that first match. E.g. with levels 5, 3, 2 and a target of 4, the level-3
				// building is chosen.
				if (object.ReferenceEquals (foundBuilding, null) && buildings [i].Level () < this.level)
				{
					foundBuilding = buildings [i];
				}
			}
		}

		// foundBuilding is still null here if no plot was free or every building already meets the
		// level.
		BuildingManager.GoTo (foundBuilding);
	}
}
