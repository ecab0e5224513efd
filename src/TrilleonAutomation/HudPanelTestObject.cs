/*
 * Exposes parts of the HUD to tests: the story dialogue overlay, the narrative objective controls,
 * the header's avatar button and power text, and the march progress button. Most getters walk from
 * HudPanel.Instance through its progress display or header on every read, so they reflect the
 * panel's current fields. The march progress button is found by object name instead.
 */
using UnityEngine;

namespace TrilleonAutomation
{
    public class HudPanelTestObject : MonoBehaviour
    {
        public static HudPanel primary
        {
            get { return HudPanel.Instance; }
        }

        //STORY DIALOGUE
        public static GameObject obj_storyTalkOverlay
        {
            // Returns the overlay's game object, while the other dialogue getters return its
            // button and text components.
            get { return primary.progressDisplay.storyTalkOverlay.gameObject; }
        }
        public static UnityEngine.UI.Button button_continueNarrative
        {
            get { return primary.progressDisplay.storyTalkOverlay.narrativeContinueBtn; }
        }
        public static TMPro.TextMeshProUGUI gui_leftPersonDialogueText
        {
            get { return primary.progressDisplay.storyTalkOverlay.leftPerson.dialogueTxt; }
        }
        public static TMPro.TextMeshProUGUI gui_rightPersonDialogueText
        {
            get { return primary.progressDisplay.storyTalkOverlay.rightPerson.dialogueTxt; }
        }

        //OBJECTIVES
        public static UnityEngine.UI.Button button_narrativeObjective
        {
            get { return primary.progressDisplay.avatarBtn; }
        }
        public static TMPro.TextMeshProUGUI gui_narrativeObjectiveDescription
        {
            get { return primary.progressDisplay.progressTxt; }
        }
        public static UnityEngine.UI.Button button_objectiveGoTo
        {
            get { return primary.progressDisplay.gotoBtn; }
        }
        public static UnityEngine.UI.Button button_objectiveClaim
        {
            get { return primary.progressDisplay.claimBtn; }
        }

        //HEADER
        public static UnityEngine.UI.Button button_avatarButton
        {
            get { return primary.header.avatarObj; }
        }
        public static TMPro.TextMeshProUGUI gui_playerPower
        {
            get { return primary.header.PowerDisplay.ValueTxt; }
        }

        //MARCHES
        public static GameObject button_marchProgress
        {
            // Found by the object name MarchProgressButton with useCache passed as true, instead
            // of through a HudPanel field.
            get { return Q.driver.Find(By.Name, "MarchProgressButton", useCache: true); }
        }
    }
}
