/*
 * Base type for the actions that move the view toward the thing a requirement asks for. Factory
 * picks a concrete subclass from the "requirement_type" entry of a dictionary, each subclass reads
 * its own fields in Serialize, and the UI calls GetGotoAction to get the action. SupportsGoTo says
 * whether a go-to should be offered.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using ServerData.Buildings;

public abstract class GoToParams : JsonSerializable.ISerializable
{
	public static GoToParams Factory(IDictionary<string, object> dict)
	{
		// Returns null when the dictionary has no "requirement_type" key. A value that is not a
		// string becomes a null typeString and falls into the default branch.
		GoToParams gotoParam = null;
		object type;
		if (dict.TryGetValue("requirement_type", out type))
		{
			string typeString = type as string;
			// Factory only creates the instance. It does not call Serialize, so the fields keep
			// their defaults until that is done.
			switch(typeString)
			{
				case "building_upgrade":
					gotoParam = new BuildingUpgradeGoToParams();
					break;

				case "produce_resource":
					gotoParam = new ProduceResourceGoToParams();
					break;

				case "survivor_recruit":
					gotoParam = new SurvivorRecruitGoToParams();
					break;

				case "upgrade_survivor":
					gotoParam = new UpgradeSurvivorGoToParams();
					break;

				case "upgrade_council":
					gotoParam = new UpgradeCouncilGoToParams();
					break;

				case "mission_party_complete":
					gotoParam = new MissionPartyCompleteGoToParams();
					break;

				case "scavenge_party_complete":
					gotoParam = new ScavengePartyCompleteGoToParams();
					break;

				case "raiding_party_attack":
					gotoParam = new RaidingPartyAttackGoToParams();
					break;

				case "raiding_party_scout":
					gotoParam = new RaidingPartyScoutGoToParams();
					break;

				case "event_occurred":
					gotoParam = new EventOccurredGoToParams();
					break;

				// These two types share the singleton NullGoToParams, which reports no go-to
				// support.
				case "consumable_use":
				case "raiding_party_defend":
					gotoParam = NullGoToParams.Instance;
					break;

				// An unknown type is logged as an error but still yields the null object rather
				// than null, so callers get a usable instance.
				default:
					Debug.LogError("Could Not find a type for " + typeString);
					gotoParam = NullGoToParams.Instance;
					break;
			}
		}
		return gotoParam;
	}

	/// <summary>
	/// The base has no fields of its own; subclasses call it first and then add their keys.
	/// </summary>
	public virtual void Serialize(JsonSerializable.IStreamSerializer s)
	{
	}

	/// <summary>
	/// Defaults to true; subclasses that sometimes or never have an action override it.
	/// </summary>
	public virtual bool SupportsGoTo()
	{
		return true;
	}

	public abstract UnityAction GetGotoAction();
}
