/*
 * Handles the go-to for an "event occurred" requirement. It reads a type string and a list of
 * string arguments, and only the "building" type yields an action, which moves to the building
 * named in the first argument or to an empty plot where it could be built.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using ServerData.Buildings;

public class EventOccurredGoToParams : GoToParams
{
    public string type;
    public List<string> args;

    public override void Serialize(JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
        s.Serialize("type", ref type);
        // For the "building" type, args[0] holds the building symbol that GoToBuilding looks up.
        s.SerializeList<List<string>>("args", ref args);
    }

    public override UnityAction GetGotoAction()
    {
        // Any type other than "building" gives a null action, and SupportsGoTo then reports false.
        switch (type)
        {
            case "building":
                return GoToBuilding;
            default:
                return null;
        }
    }

    public override bool SupportsGoTo()
    {
        return GetGotoAction() != null;
    }

    public void GoToBuilding()
    {
        // args needs at least one element here.
        string buildingName = args [0];
        IBuilding foundBuilding = null;
        Character character = Character.Instance;
        IBuilding[] buildings = character.BuildingManager.BuildingsFor(buildingName);

        // With none of this building built, it searches for the first empty plot that accepts it.
        // Unlike the building-upgrade go-to, quantity and level are not checked.
        if (buildings.Length == 0)
        {
            IList<IPlattleOwner> buildingPlots = character.BuildingManager.GetBuildings<IPlattleOwner>();

            for (int i = 0; i < buildingPlots.Count; i++)
            {
                Plattle plots = buildingPlots[i].Plattle;
                if (plots.ValidBuildingForPlots(buildingName))
                {
                    int? plotID = plots.FirstAvailableEmptyPlot();
                    if ( plotID != null )
                    {
                        foundBuilding = character.BuildingManager.GetBuilding( (int)plotID );
                        break;
                    }
                }
            }

        }
        else
        {
            // With at least one built, it always takes the first one in the list.
            foundBuilding = buildings [0];
        }

        BuildingManager.GoTo(foundBuilding);
    }
}
