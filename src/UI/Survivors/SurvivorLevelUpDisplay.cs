/*
 * Runs the level-up screen for a survivor. ShowLevelUp fills the portrait and stats, readies the
 * talent selector when rarity will rise, then plays the animation. When FinishedSequence fires, a
 * rarity increase hands off to the talent selector; otherwise the training grounds produce the
 * level-up with the stored callbacks. Enabling the component subscribes to the animation's finish
 * and disabling unsubscribes, so enabled decides whether a finished animation is acted on.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.UISystem;
using UI.Buffs;
using UI.Survivors;
using TMPro;

namespace UI.Survivors
{
    public class SurvivorLevelUpDisplay : MonoBehaviour
    {
        public SurvivorLevelUpPortraitDisplay PortraitDisplay;
        public SurvivorTalentSelector         TalentSelector;
        public SurvivorLevelUpStatsDisplay    StatsDisplay;
        public CouncilComicProgressDisplay    ComicDisplay;
        public SurvivorLevelUpAnimationController AnimationController;


        SurvivorBase Survivor;
        TrainingGrounds TrainingGrounds;

        NetMsg.CallbackDelegate LevelUpAction;
        NetMsg.CallbackDelegate LevelUpFailedAction;

        public void ShowLevelUp(SurvivorBase survivor, TrainingGrounds trainingGrounds, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed)
        {
            Survivor = survivor;
            TrainingGrounds = trainingGrounds;

            LevelUpAction = onLevelUpSuccess;
            LevelUpFailedAction = onLevelUpFailed;

            // Setup display
            PortraitDisplay.SetSurvivor(survivor);
            StatsDisplay.SetSurvivor(survivor);

            if (survivor.WillIncreaseRarity)
            {
                TalentSelector.SetTalents(survivor, trainingGrounds, onLevelUpSuccess, onLevelUpFailed);
            }
            // The selector is hidden here either way; OnAnimationFinished shows it once the
            // animation ends.
            TalentSelector.Hide();
            

            // Enabling subscribes OnAnimationFinished before the sequence starts.
            this.enabled = true;

            AnimationController.StartSequence();
        }

        public void ShowTalentSelector(SurvivorBase survivor, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed)
        {
            // Disabling first removes the finish handler, so a finished animation here cannot
            // trigger Produce. Passing null training grounds makes the selector upgrade the
            // survivor directly.
            this.enabled = false;
            
            this.Survivor = survivor;
            this.PortraitDisplay.SetSurvivor(survivor);
            this.StatsDisplay.SetSurvivor(survivor);
            this.TalentSelector.SetTalents(survivor, null, onLevelUpSuccess, onLevelUpFailed);

            // Hide level since we are already at that level
            this.PortraitDisplay.HideLevel();
            this.TalentSelector.Show();

        }

        void OnEnable()
        {
            AnimationController.FinishedSequence += OnAnimationFinished;
        }

        void OnDisable()
        {
            AnimationController.FinishedSequence -= OnAnimationFinished;
        }

        void OnAnimationFinished()
        {
            // Are we going to rarity up?
            if (Survivor.WillIncreaseRarity)
            {
                this.enabled = false;
                TalentSelector.Show();
            }
            else
            {
                TrainingGrounds.Produce((ISurvivorBase)Survivor, true, LevelUpAction, LevelUpFailedAction);
            }
        }
    }
}
