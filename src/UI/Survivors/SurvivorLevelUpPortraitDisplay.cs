/*
 * Shows a survivor's portrait, name and current and next level, for example Level 4 and Level 5.
 * SetSurvivor re-shows the labels that HideLevel hides, and disabling clears the portrait image.
 */
using TMPro;
using UnityEngine;

namespace UI.Survivors
{
    public class SurvivorLevelUpPortraitDisplay : MonoBehaviour
    {
        public TMP_Text Name;
        public TMP_Text Level;
        public TMP_Text NextLevel;
        public WebSprite Icon;


        public void SetSurvivor(SurvivorBase survivor)
        {
            Icon.ImageRef = survivor.portrait;
            Name.text = survivor.name;
            Level.text = "Level " + survivor.Level;
            NextLevel.text = "Level " + (survivor.Level + 1);

            Level.gameObject.SetActive(true);
            NextLevel.gameObject.SetActive(true);
        }



        public void HideLevel()
        {
            Level.gameObject.SetActive(false);
            NextLevel.gameObject.SetActive(false);
        }

        void OnDisable()
        {
            Icon.ImageRef = null;
        }
    }
}
