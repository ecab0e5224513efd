using UnityEngine;

namespace TrilleonAutomation
{
    public class LevelUpPanelTestObject : MonoBehaviour
    {
        public static LevelUpPanel primary
        {
            get { return UIMgr.Instance.FindPanel<LevelUpPanel>(); }
        }
        /// <summary>
        /// The level the survivor reaches, e.g. "Level 2" for a level 1 survivor.
        /// </summary>
        public static TMPro.TMP_Text gui_newLevel
        {
            get { return primary.LevelUpDisplay.PortraitDisplay.NextLevel; }
        }
        public static UnityEngine.UI.Button button_displaySkip
        {
            get { return primary.LevelUpDisplay.AnimationController.SkipButton; }
        }
    }
}
