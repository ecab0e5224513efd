/*
 * Static lookup helpers that let tests reach in-game objects and UI panel parts without holding
 * references. NodeTileTestObject finds the "HidePool" container once and keeps it in a static
 * field. It then searches under that container for spawned base and mission clones, keeps only
 * children the driver reports as active, visible and interactable, and climbs back to named
 * parents when a whole node is wanted. The panel classes ask UIMgr.Instance for their panel on
 * every access and expose its members. PlotSelectorPanelTestObject fills its static button fields
 * lazily by scanning option labels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TrilleonAutomation
{
    public class NodeTileTestObject : MonoBehaviour
    {
        //DEPOT
        public static GameObject obj_groundObjectsContainer
        {
            get
            {
                // The search runs only while the cached field is null. UnityEngine.Object
                // overloads ==, so a destroyed container also reads as null here and causes a
                // fresh search.
                if (_obj_groundObjectsContainer == null)
                {
                    _obj_groundObjectsContainer = Q.driver.Find(By.Name, "HidePool", useCache: true);
                    if (_obj_groundObjectsContainer == null)
                    {
                        // If Fail returns control, the getter returns the null field, and the next
                        // access searches again.
                        Q.assert.Fail("Could not find the container for non-HUD objects.");
                    }
                }
                return _obj_groundObjectsContainer;
            }
        }

        private static GameObject _obj_groundObjectsContainer = null;

        //BASES
        public static List<GameObject> all_nearbyBases
        {
            // Each access runs a new driver search under the container for spawned base clones.
            get { return Q.driver.FindAllIn(obj_groundObjectsContainer, By.Name, "Player(Clone)", useCache: true); }
        }
        public static List<GameObject> all_nearbyVisibileBases
        {
            get
            {
                // Collects each base's inner "node_player1" child, not the base itself. Bases
                // lacking that child are skipped, as are children that are not active, visible and
                // interactable.
                var nodes = new List<GameObject>();
                var all = all_nearbyBases;
                for (int i = 0; i < all.Count; i++)
                {
                    var node = Q.driver.FindIn(all[i], By.Name, "node_player1", useCache: true);
                    if (node == null)
                    {
                        continue;
                    }
                    if (Q.driver.IsActiveVisibleAndInteractable(node))
                    {
                        nodes.Add(node);
                    }
                }
                return nodes;
            }
        }
        public static GameObject random_nonPlayer_baseNode
        {
            get
            {
                // Narrows "CharName" objects under the visible base nodes to those carrying a
                // TextMeshPro label, so the text read below has a component to come from.
                var nodes = Q.driver.FindAllIn(all_nearbyVisibileBases, By.Name, "CharName", useCache: true).FindAll(delegate (GameObject x)
                { return x.GetComponent<TMPro.TextMeshPro>() != null; });
                // Picks at random among labels whose text differs from GameMaster.Player_Name,
                // which leaves out the local player's own base.
                var random = AutoList.Random(nodes.FindAll(delegate (GameObject x)
                { return x.GetComponent<TMPro.TextMeshPro>().text != GameMaster.Player_Name; }));
                // Walks up from the chosen label to its nearest parent named "node_player1", so
                // callers get the base node rather than the label.
                var baseNode = Q.help.GetDirectParentWithMatchingName(random, "node_player1");
                return baseNode;
            }
        }
        public static GameObject get_playersBaseNode(string name = "")
        {
            // A null or empty name falls back to GameMaster.Player_Name. A call with no argument
            // finds the local player's base, while get_playersBaseNode("X") finds the base whose
            // label reads exactly "X".
            string player_name = string.IsNullOrEmpty(name) ? GameMaster.Player_Name : name;
            var nodes = Q.driver.FindAllIn(all_nearbyVisibileBases, By.Name, "CharName", useCache: true).FindAll(delegate (GameObject x)
            { return x.GetComponent<TMPro.TextMeshPro>() != null; });
            // List.Find returns null when no label matches, and that null is what gets passed to
            // the parent lookup below.
            var found = nodes.Find(delegate (GameObject x)
            { return x.GetComponent<TMPro.TextMeshPro>().text == player_name; });
            return Q.help.GetDirectParentWithMatchingName(found, "node_player1");
        }

        //MISSIONS
        public static List<GameObject> all_nearbyMissionNodes
        {
            get { return Q.driver.FindAllIn(obj_groundObjectsContainer, By.Name, "Mission_Node(Clone)", useCache: true); }
        }
        public static List<GameObject> all_visibileMissionNodes
        {
            get
            {
                // A mission counts only if its "level_number" child is active, visible and
                // interactable and holds a TextMeshPro. Its "node_resource (1)" child must also
                // exist and pass the same visibility check.
                var nodes = new List<GameObject>();
                var all = all_nearbyMissionNodes;
                for (int i = 0; i < all.Count; i++)
                {
                    var level_node = Q.driver.FindIn(all[i], By.Name, "level_number", useCache: true);
                    if (level_node == null || !Q.driver.IsActiveVisibleAndInteractable(level_node))
                    {
                        continue;
                    }

                    var level_label = level_node.GetComponent<TMPro.TextMeshPro>();
                    if (level_label == null)
                    {
                        continue;
                    }

                    var resourceNode = Q.driver.FindIn(all[i], By.Name, "node_resource (1)", useCache: true);
                    if (resourceNode == null)
                    {
                        continue;
                    }

                    if (Q.driver.IsActiveVisibleAndInteractable(resourceNode))
                    {
                        // The list holds the resource child of each mission, not the mission clone
                        // root.
                        nodes.Add(resourceNode);
                    }
                }
                return nodes;
            }
        }

        public static List<GameObject> GetAllActiveMissionNodesOfLevel(int level)
        {
            var list = new List<GameObject>();
            var mission_nodes = all_visibileMissionNodes;
            for (int i = 0; i < mission_nodes.Count; i++)
            {
                // Entries here are the resource children returned by all_visibileMissionNodes, so
                // "level_number" is searched inside each of them.
                var level_node = Q.driver.FindIn(mission_nodes[i], By.Name, "level_number", useCache: true);
                // Exact text match against "Lvl " plus the number: level 3 matches only the label
                // "Lvl 3", not "Lvl 30" or "lvl 3".
                if (level_node.GetComponent<TMPro.TextMeshPro>().text == String.Format("Lvl {0}", level.ToString()))
                {
                    list.Add(mission_nodes[i]);
                }
            }
            return list;
        }

        public static List<GameObject> GetAllCameraVisibleMissionNodesOfLevel(int level)
        {
            var list = new List<GameObject>();
            var level_nodes = GetAllActiveMissionNodesOfLevel(level);
            for (int i = 0; i < level_nodes.Count; i++)
            {
                // Keeps only nodes the camera sees according to their mesh renderer, then returns
                // each one's enclosing "Mission_Node(Clone)" parent instead of the child.
                if (Q.help.IsObjectVisibleByCameraUsingMeshRenderer(level_nodes[i]))
                {
                    list.Add(Q.help.GetDirectParentWithMatchingName(level_nodes[i], "Mission_Node(Clone)"));
                }
            }

            return list;
        }

        //RESOURCES
        public static List<GameObject> ActiveResourceNodes()
        {
            // The positional true sits where other calls in this class name useCache. The
            // container is looked up under the cached ground container.
            var container = Q.driver.FindIn(obj_groundObjectsContainer, By.Name, "Resource_Node", true);
            // Returns only the "node_resource(1)" objects that the driver reports as active,
            // visible and interactable.
            return Q.driver.FindAllIn(container, By.Name, "node_resource(1)", true).FindAll(delegate (GameObject x)
            { return Q.driver.IsActiveVisibleAndInteractable(x); });
        }
    }
    public class PlayerNamePanelTestObject : MonoBehaviour
    {
        /// <summary>
        /// Nothing is cached: each access asks UIMgr for the panel again, and every accessor below
        /// dereferences the result directly.
        /// </summary>
        public static PlayerNamePanel primary
        {
            get { return UIMgr.Instance.FindPanel<PlayerNamePanel>(); }
        }

        public static GameObject button_continueBtn
        {
            get { return primary.continueBtn.gameObject; }
        }

        public static TMPro.TextMeshProUGUI gui_narrativeText
        {
            get { return primary.narrativeTxt; }
        }

        public static GameObject button_confirmName
        {
            get { return primary.confirmBtn.gameObject; }
        }

        public static TMPro.TMP_InputField input_nameField
        {
            get { return primary.nameInput; }
        }
    }
    public class PlotSelectorPanelTestObject : MonoBehaviour
    {
        public static PlotSelectorPanel primary
        {
            get { return UIMgr.Instance.FindPanel<PlotSelectorPanel>(); }
        }
        public static GameObject button_confirm
        {
            // Searches under the current panel for the child named "PrimaryButton".
            get { return Q.driver.FindIn(primary, By.Name, "PrimaryButton", useCache: true); }
        }
        public static List<GameObject> buttons_plotSelectionOptions()
        {
            // Besides returning every option object, the scan stores the button of each recognised
            // label in the matching static field. The button getters below rely on that side
            // effect.
            var option_buttons = Q.driver.FindAllIn(primary, By.Name, "plot_selection_prefab(Clone)", useCache: true);
            for (int i = 0; i < option_buttons.Count; i++)
            {
                var plotButton = option_buttons[i].GetComponent<PlotterButton>();
                if (plotButton == null)
                {
                    // An option without a PlotterButton fails the assertion, and the loop moves on
                    // to the next option.
                    Q.assert.Fail("Could not find a plot option in the plot selection panel.");
                    continue;
                }
                // Line breaks in a label become spaces, so a label split over two lines as
                // "Food\nPallet" still matches the "Food Pallet" case.
                switch (plotButton.nameLabel.text.Replace("\n", " "))
                {
                    case ("Food Pallet"):
                        _button_plotFoodPallet = plotButton.button;
                        break;
                    case ("Salvage Pallet"):
                        _button_plotSalvagePallet = plotButton.button;
                        break;
                    case ("Lumber Pallet"):
                        _button_plotLumberPallet = plotButton.button;
                        break;
                    case ("Fuel Pallet"):
                        _button_plotFuelPallet = plotButton.button;
                        break;
                    case ("Infirmary"):
                        _button_plotInfirmary = plotButton.button;
                        break;
                    case ("Range"):
                        _button_plotRange = plotButton.button;
                        break;
                    // Labels outside the six known names leave every field unchanged, though the
                    // option stays in the returned list.
                    default: break;
                }
            }
            return option_buttons;
        }
        /// <summary>
        /// Filled by the option scan. The getter below rescans only while the field is null, so a
        /// label that never appears causes a rescan on each access and still yields null.
        /// </summary>
        public static UnityEngine.UI.Button _button_plotFoodPallet;
        public static UnityEngine.UI.Button button_plotFoodPallet
        {
            get
            {
                // A destroyed button also compares equal to null here, which triggers a rescan
                // against the current panel.
                if (_button_plotFoodPallet == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotFoodPallet;
            }
        }
        public static UnityEngine.UI.Button _button_plotLumberPallet;
        public static UnityEngine.UI.Button button_plotLumberPallet
        {
            get
            {
                if (_button_plotLumberPallet == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotLumberPallet;
            }
        }
        public static UnityEngine.UI.Button _button_plotSalvagePallet;
        public static UnityEngine.UI.Button button_plotSalvagePallet
        {
            get
            {
                if (_button_plotSalvagePallet == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotSalvagePallet;
            }
        }
        public static UnityEngine.UI.Button _button_plotFuelPallet;
        public static UnityEngine.UI.Button button_plotFuelPallet
        {
            get
            {
                if (_button_plotFuelPallet == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotFuelPallet;
            }
        }
        public static UnityEngine.UI.Button _button_plotInfirmary;
        public static UnityEngine.UI.Button button_plotInfirmary
        {
            get
            {
                if (_button_plotInfirmary == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotInfirmary;
            }
        }
        public static UnityEngine.UI.Button _button_plotRange;
        public static UnityEngine.UI.Button button_plotRange
        {
            get
            {
                if (_button_plotRange == null)
                {
                    buttons_plotSelectionOptions();
                }
                return _button_plotRange;
            }
        }

        /// <summary>
        /// Pairs each of the six labels handled by the switch with an integer, rising from -511 for
        /// "Food Pallet" to 253 for "Range".
        /// </summary>
        private static Dictionary<string, int> plot_name_xPosition = new Dictionary<string, int>()
        {
            {"Food Pallet", -511 },
            {"Lumber Pallet", -361},
            {"Salvage Pallet", -209},
            {"Fuel Pallet", -53},
            {"Infirmary", 102},
            {"Range", 253}
        };
    }
    public class RecruitPanelTestObject : MonoBehaviour
    {
        public static RecruitPanel primary
        {
            get { return UIMgr.Instance.FindPanel<RecruitPanel>(); }
        }
        public static List<GameObject> buttons_recruitLevels
        {
            // Each access returns a fresh search for the "recruit_search_display" objects under
            // the current panel.
            get { return Q.driver.FindAllIn(primary, By.Name, "recruit_search_display", useCache: true); }
        }
        public static List<GameObject> buttons_survivorChoices
        {
            // Each access returns a fresh search for the "survivor_recruit_display" objects under
            // the current panel.
            get { return Q.driver.FindAllIn(primary, By.Name, "survivor_recruit_display", useCache: true); }
        }
        public static GameObject button_recruit
        {
            get { return primary.recruitBtn.gameObject; }
        }
    }
    public class SettingsPanelTestObject : MonoBehaviour
    {
        public static SettingsPanel primary
        {
            get { return UIMgr.Instance.FindPanel<SettingsPanel>(); }
        }
        public static TMPro.TextMeshProUGUI gui_playerName
        {
            get { return primary.playerName; }
        }
        public static UnityEngine.UI.Button button_close
        {
            get { return primary.closeBtn; }
        }
    }
    public class SurvivorsDetailsPanelTestObject : MonoBehaviour
    {
        public static SurvivorsDetailsPanel primary
        {
            get { return UIMgr.Instance.FindPanel<SurvivorsDetailsPanel>(); }
        }
        public static UnityEngine.UI.Button button_close
        {
            get { return primary.EscapeButton; }
        }
    }
    public class SurvivorsRosterPanelTestObject : MonoBehaviour
    {
        public static SurvivorsRosterPanel primary
        {
            get { return UIMgr.Instance.FindPanel<SurvivorsRosterPanel>(); }
        }
        public static UnityEngine.UI.Button button_close
        {
            get { return primary.EscapeButton; }
        }
    }
    public class UpgradeBuildingPanelTestObject : MonoBehaviour
    {
        public static UpgradeBuildingPanel primary
        {
            get { return UIMgr.Instance.FindPanel<UpgradeBuildingPanel>(); }
        }
        public static TMPro.TextMeshProUGUI gui_headerText
        {
            get { return primary.headerTxt; }
        }
        public static GameObject button_buildTimed
        {
            // Chains through the panel's timedActionStartPrefab to reach its action button's
            // GameObject.
            get { return primary.timedActionStartPrefab.actionBtn.gameObject; }
        }
    }
    public class WellnessDetailsPanelTestObject : MonoBehaviour
    {
        public static WellnessDetailsPanel primary
        {
            get { return UIMgr.Instance.FindPanel<WellnessDetailsPanel>(); }
        }
        public static List<GameObject> buttons_survivor
        {
            // The positional true sits where other calls name useCache; the getter lists the
            // "survivor_wellness_toggle(Clone)" objects under the panel.
            get { return Q.driver.FindAllIn(primary, By.Name, "survivor_wellness_toggle(Clone)", true); }
        }
        public static GameObject button_heal
        {
            // Looks up the "HealingBtn" child under the current panel on each access.
            get { return Q.driver.FindIn(primary, By.Name, "HealingBtn", true); }
        }
    }
}
