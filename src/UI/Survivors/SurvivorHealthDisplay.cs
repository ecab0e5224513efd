/*
 * Shows a survivor's health as a bar fraction and a "current/max" label. For 30 of 120, the bar
 * gets 0.25 and the label reads "30/120".
 */
using TMPro;
using UnityEngine;

namespace UI.Survivors
{
    public class SurvivorHealthDisplay : MonoBehaviour
    {
        public TMP_Text LevelText;
        public ProgressItem HealthBar;

        public void SetHealth(int currentHealth, int maxHealth)
        {
            // Both operands are cast to float so the ratio is not truncated by integer division. A
            // maxHealth of 0 gives infinity or NaN rather than an exception.
            HealthBar.SetProgressBarWithPerc((float)currentHealth / (float)maxHealth, false, false, 1.5f);
            LevelText.text = currentHealth + "/" + maxHealth;
        }
    }
}
