/*
 * Drives the blueprint base from tests by clicking building buttons. Each public method picks a
 * building from the character's BuildingManager and passes it to ClickBuilding, along with a name
 * used in failure messages. Fixed buildings come from their own BuildingManager call. Pallets are
 * found by symbol and position through PlotBuilding. ClickBuilding searches the scene's
 * BuildingButton objects for the one bound to that building and fires its click; if none matches,
 * it reports a failure naming the building.
 */
using System;
using ServerData.Buildings;
using UnityEngine;

namespace TrilleonAutomation
{
    /// <summary>
    /// Clicks a building of the blueprint base, as a tap on its button does: the base panel opens
    /// for it.
    /// </summary>
    public class BlueprintBaseTestObject : MonoBehaviour
    {
        public static void button_click_headquarters()
        {
            ClickBuilding(Character.Instance.BuildingManager.RV(), "Headquarters");
        }
        public static void button_click_broadcastTower()
        {
            ClickBuilding(Character.Instance.BuildingManager.IntelRecruitment(), "Broadcast Tower");
        }
        public static void button_click_councilChambers()
        {
            ClickBuilding(Character.Instance.BuildingManager.CouncilManagement(), "Council Chambers");
        }
        public static void button_click_barracks()
        {
            ClickBuilding(Character.Instance.BuildingManager.SurvivorManagement(), "Survivor Barracks");
        }
        public static void button_click_range()
        {
            ClickBuilding(Character.Instance.BuildingManager.TrainingGrounds(), "Range");
        }
        public static void button_click_infirmary()
        {
            ClickBuilding(Character.Instance.BuildingManager.Hospital(), "Infirmary");
        }

        /// <summary>
        /// Pallets stand on plots, so there may be several; index picks one in the order the
        /// character's buildings list them.
        /// </summary>
        public static void button_click_foodPallet(int index)
        {
            ClickBuilding(PlotBuilding("food_production", index), "Food Pallet");
        }
        public static void button_click_scrapPallet(int index)
        {
            ClickBuilding(PlotBuilding("scrap_production", index), "Salvage Pallet");
        }

        /// <summary>
        /// Counts only buildings whose Symbol matches, so index picks the nth match among them. For
        /// example, with food, scrap, food in the list, asking for food with index 1 returns the
        /// third building. Returns null when fewer than index + 1 match, or when index is negative.
        /// </summary>
        private static IBuilding PlotBuilding(string symbol, int index)
        {
            int seen = 0;
            foreach (IBuilding building in Character.Instance.BuildingManager.Buildings)
            {
                if (building.Symbol() != symbol)
                {
                    continue;
                }
                if (seen == index)
                {
                    return building;
                }
                seen++;
            }
            return null;
        }

        private static void ClickBuilding(IBuilding building, string buildingName)
        {
            // A null building matches no button, so a missing pallet falls through to the failure
            // below instead of matching a button whose Building is null.
            BuildingButton button = Array.Find(FindObjectsOfType<BuildingButton>(), delegate (BuildingButton x)
            { return building != null && x.Building == building; });
            if (button == null)
            {
                Q.assert.Fail(String.Format("Could not find the {0} in the blueprint base.", buildingName));
                return;
            }
            button.ButtonClicked();
        }
    }
}
