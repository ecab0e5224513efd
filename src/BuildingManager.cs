/*
 * Holds the player's buildings, which are filled by polymorphic deserialization, and answers
 * lookups on them by symbol, id, class or description. After a deserialize call returns true, it
 * hands a change notification to NetMsg.AfterDeserialize. Each lookup is a linear scan. The
 * GetBuilding variants throw when nothing matches, while TryGetBuilding and the counting methods
 * report absence without throwing. The typed shortcuts at the end return the first building of a
 * given class.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Core.Utility.GameEvents;
using ServerData.Buildings;
using static JsonSerializable;
using ServerData.Map.Nodes;

public class BuildingManager : IBuildingManager
{
	/// <summary>
	/// Raised with this manager as its argument once a deserialize has updated the list.
	/// </summary>
	public event BuildingManagerHandler BuildingManagerUpdated;

	public List<IBuilding>		_buildings;

	#region IBuildingManager

	public IList<IBuilding> Buildings => _buildings;

	#endregion

	#region JsonSerializable

	public void SerializeInto(IStreamSerializer s)
	{
		// BuildingFactory.CreateBuilding creates each element's concrete type. The change event is
		// scheduled only when this call returns true.
		if (s.SerializePolymorphicList("buildings", ref _buildings, BuildingFactory.CreateBuilding))
		{
			NetMsg.AfterDeserialize(SendChangedEvent);
		}
	}

	private void SendChangedEvent(NetMsg.Response response)
	{
		if (BuildingManagerUpdated != null) BuildingManagerUpdated(this);
	}

	#endregion

	/// <summary>
	/// With a building, this raises a view event focused on that building. With null, it raises the
	/// shared base-view event.
	/// </summary>
	public static void GoTo(IBuilding building) 
	{
		if (building != null) 
		{
			GameViewEvent gameEvent = new GameViewEvent(building);
			GameEventManager.Raise (gameEvent);
		}
		else 
		{
			GameEventManager.Raise (GameViewEvent.BaseFade);
		}
	}

	/// <summary>
	/// Returns the first building whose symbol matches and throws if there is none. Use
	/// TryGetBuilding when the building may be absent.
	/// </summary>
	public IBuilding GetBuilding(string symbol) 
	{
			for (int i = 0; i < _buildings.Count; ++i) 
			{
				if (_buildings[i].Symbol() == symbol) 
				{
					return _buildings[i];
				}
			}
	
			throw new System.Exception(string.Format("Building with symbol of {0} was not found", symbol));
	}

	public BuildingState GetBuildingState(int buildingId) 
	{
		// Ids of zero or less return Invalid without searching.
		if(buildingId <= 0) return  BuildingState.Invalid;

		IBuilding building = null;
		if (!TryGetBuilding(buildingId, ref building)) 
		{
			return BuildingState.Invalid;
		}

		if(object.ReferenceEquals(building, null)) return BuildingState.Invalid;

		return building.GetBuildingState();
	}


	public IBuilding GetBuilding(int buildingId)
	{
		for (int i = 0; i < _buildings.Count; ++i)
		{
			if (_buildings[i].Id() == buildingId)
			{
				return _buildings[i];
			}
		}

		throw new Exception(string.Format("Building with id of {0} was not found", buildingId));
	}

	/// <summary>
	/// building is written only on a match, so the caller must pass in null. A non-null value
	/// passed in makes this return true even when nothing matched.
	/// </summary>
	public bool TryGetBuilding(string symbol, ref IBuilding building) 
	{
		for (int i = 0; i < _buildings.Count; ++i) 
		{
			if (_buildings[i].Symbol() == symbol) 
			{
				building = _buildings[i];
				break;
			}
		}

		return (building != null);
	}

	/// <summary>
	/// Has the same precondition as the symbol overload: building must start as null.
	/// </summary>
	public bool TryGetBuilding(int buildingId, ref IBuilding building) {
		for (int i = 0; i < _buildings.Count; ++i) 
		{
			if (_buildings[i].Id() == buildingId) 
			{
				building = _buildings[i];
				break;
			}
		}

		return (building != null);
	}

	/// <summary>
	/// Returns the first building that casts to T, so when several exist the earliest in the list
	/// wins. Throws when none matches.
	/// </summary>
	public T GetBuilding<T>() where T : class 
	{
		for (int i = 0; i < _buildings.Count; ++i) 
		{
			T building = _buildings[i] as T;
			if (building != null) 
			{
				return building;
			}
		}

		throw new System.Exception(string.Format("Building with type of {0} was not found", typeof(T)));
	}

	/// <summary>
	/// Never returns null. The list is empty when no building is of type T.
	/// </summary>
	public IList<T> GetBuildings<T>() where T : class 
	{
		List<T> buildingsOfType  = new List<T>();

		for (int i = 0; i < _buildings.Count; ++i) 
		{
			T building = _buildings[i] as T;
			if (building != null) 
			{
				buildingsOfType.Add(building);
			}
		}

		return buildingsOfType;
	}

	/// <summary>
	/// Counts buildings that have at least one notification, not the total number of notifications.
	/// For example, buildings with 3 and 1 notifications give 2.
	/// </summary>
	public int GetBaseNotificationCount() 
	{
		int count = 0;
		for (int i = 0; i < _buildings.Count; ++i) 
		{
			if (_buildings[i].GetBuildingNotifications() > 0) 
			{
				count++;
			}
		}
		return count;
	}

	public int NumberOfBuildings(string symbol) 
	{
		int count = 0;
		for (int i = 0; i < _buildings.Count; ++i) 
		{
			if (_buildings[i].Symbol() == symbol) 
			{
				count++;
			}
		}
		return count;
	}

    /// <summary>
    /// Matches by description id rather than by Symbol(). Returns null, not an empty array, when
    /// the symbol has no description.
    /// </summary>
    public IBuilding[] BuildingsFor(string symbol)
    {
        BuildingDesc desc = GameData.Instance.BuildingDescForSymbol(symbol);
        if (desc == null)
        {
            return null;
        }
        List<IBuilding> buildings = new List<IBuilding>();
        for (int i = 0; i < _buildings.Count; ++i)
        {
            if ( _buildings[i].DescId() == desc.id)
            {
                buildings.Add(_buildings[i]);
            }
        }

        return buildings.ToArray();
    }

    /// <summary>
    /// Returns 0 both for an unknown symbol and when no building of that description exists. For
    /// example, buildings at levels 2 and 5 give 5.
    /// </summary>
    public int GetHighestBuildingLevel(string symbol)
    {
        BuildingDesc desc = GameData.Instance.BuildingDescForSymbol(symbol);
        if (desc == null)
            return 0;

        int level = 0;
        for (int i = 0; i < _buildings.Count; ++i)
        {
            IBuilding building = _buildings[i];
            if (building.DescId() == desc.id  &&  building.Level() > level)
            {
                level = building.Level();
            }
        }
        return level;
    }

	/// <summary>
	/// These shortcuts throw, through GetBuilding&lt;T&gt;, when the player has no building of that
	/// class.
	/// </summary>
	public RV RV() 
	{
		return GetBuilding<RV>();
	}

	public IntelRecruitment IntelRecruitment() 
	{
		return GetBuilding<IntelRecruitment>();
	}

	public CouncilManagement CouncilManagement()
	{
		return GetBuilding<CouncilManagement>();
	}

	public SurvivorManagement SurvivorManagement()
	{
		return GetBuilding<SurvivorManagement>();
	}

	public TrainingGrounds TrainingGrounds()
	{
		return GetBuilding<TrainingGrounds>();
	}

	public Hospital Hospital()
	{
		return GetBuilding<Hospital>();
	}

	public ResourceProtection ResourceProtection()
	{
		return GetBuilding<ResourceProtection>();
	}

}
