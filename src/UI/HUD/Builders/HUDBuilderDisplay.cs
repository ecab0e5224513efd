namespace UI.HUD.Builders
{
    using UnityEngine;

    /// <summary>
    /// One builder in the HUD: idle, working with a countdown, or finished and waiting for the
    /// claim. Its text, timer and colours are the ones held by the BuilderHudDisplay on the prefab.
    /// </summary>
    public class HUDBuilderDisplay : MonoBehaviour
    {
        public BuilderHudDisplay display;

        private Builder _builder;

        public void Set(Builder theBuilder)
        {
            _builder = theBuilder;

            AlvaTra.Timer timer = _builder.GetTimer();
            bool isWorking = timer != null && timer.IsIncomplete;
            bool isFinished = timer != null && timer.IsComplete;

            display.dormantTxt.gameObject.SetActive(timer == null);
            display.progressDisplay.gameObject.SetActive(isWorking);
            display.finishTxt.gameObject.SetActive(isFinished);
            // Shown again by the timer once the remaining time falls inside the free speedup.
            display.freeTxt.gameObject.SetActive(false);

            if (isWorking)
            {
                display.fillImg.color = display.progressColor;
                display.progressDisplay.Set(timer, OnTimerComplete, null, OnFreeComplete);
            }
            else
            {
                display.fillImg.color = isFinished ? display.claimableColor : display.dormantColor;
                display.progressDisplay.Clear();
            }
        }

        /// <summary>
        /// The builder keeps its timer until the build is claimed, so a finished countdown redraws
        /// this entry as claimable.
        /// </summary>
        private void OnTimerComplete()
        {
            Set(_builder);
        }

        private void OnFreeComplete()
        {
            display.freeTxt.gameObject.SetActive(true);
        }
    }
}
