/*
 * Shows the cover icon and how many promotion covers the player holds against the next rarity
 * cost, or MAX with a full bar at top rarity.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Survivors
{
    public class CouncilComicProgressDisplay : MonoBehaviour
    {
        public TMP_Text         LevelText;
        public ProgressItem     ProgressBar;
        public WebSprite        coverIcon;

        public void SetProgress(Council council)
        {
            coverIcon.ImageRef = council.ManualArchetype.icon;

            if (council.AtMaxRarity)
            {
                LevelText.text = "MAX";
                ProgressBar.SetProgressBarWithPerc(1f, false, false, 1.5f);
            }
            else
            {
                // Holding 3 of 10 covers shows 3/10 with the bar at 0.3.
                int covers = Character.Instance.GetResourcesForCost(council.NextPromotionCost);
                LevelText.text = string.Format("{0}/{1}", covers, council.nextRarityCost);
                ProgressBar.SetProgressBarWithPerc((float)covers / (float)council.nextRarityCost, false, false, 1.5f);
            }
        }
    }
}
