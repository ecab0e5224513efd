/*
 * Gives tests the node panel and its launch, mission, attack, scavenge and scout controls, looking
 * the panel up on every read. Launch and mission are returned as game objects, the other three as
 * Button components.
 */
using UnityEngine;

namespace TrilleonAutomation
{
    public class NodePanelTestObject : MonoBehaviour
    {
        public static NodePanel primary
        {
            get { return UIMgr.Instance.FindPanel<NodePanel>(); }
        }
        public static GameObject button_launch
        {
            get { return primary.launchBtn.gameObject; }
        }
        public static GameObject button_mission
        {
            get { return primary.missionBtn.gameObject; }
        }
        public static UnityEngine.UI.Button button_attackBase
        {
            get { return primary.attackNodeBtn; }
        }
        public static UnityEngine.UI.Button button_scavenge
        {
            get { return primary.scavengeBtn; }
        }
        public static UnityEngine.UI.Button button_scoutBase
        {
            get { return primary.scoutBtn; }
        }
    }
}
