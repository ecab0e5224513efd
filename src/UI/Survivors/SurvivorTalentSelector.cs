/*
 * Lets the player pick a talent during a rarity increase and submits it. SetTalents stores the
 * survivor, training grounds and callbacks, and resets the prompt. Clicking either talent button
 * fills in the selection and enables confirm. Confirm locks the UI and sends the choice through
 * the training grounds when one was given, or straight to the survivor otherwise. Both outcomes
 * unlock the UI before forwarding to the caller's callbacks.
 */
using TMPro;
using UI.Survivors;
using UI.Buffs;
using UnityEngine;
using UnityEngine.UI;
using ServerData.Buffs;



namespace UI.Survivors
{
    public class SurvivorTalentSelector : MonoBehaviour
    {
        public Button ConfirmButton;
        public TMP_Text SelectedTalentName;
        public TMP_Text SelectedDescription;

        public BuffButton TalentA;
        public BuffButton TalentB;

        public SurvivorRarityDisplay OldRarity;
        public SurvivorRarityDisplay NewRarity;

        public GameObject OrText; //Seperates the two Talent Buttons...
        public GameObject ChooseText; //Added a third state to this script, the text here is for the second button once selected.

        SurvivorBase Survivor;
        TrainingGrounds TrainingGrounds;
        /// <summary>
        /// Null until a talent is picked. Confirm stays disabled until then, so OnTalentConfirmed
        /// can read its Id.
        /// </summary>
        IBuff SelectedTalent;

        NetMsg.CallbackDelegate LevelUpAction;
        NetMsg.CallbackDelegate LevelUpFailedAction;
        public SurvivorLevelUpAnimationController AnimationController;

        public void SetTalents (SurvivorBase survivor, TrainingGrounds trainingGrounds, NetMsg.CallbackDelegate onLevelUpSuccess, NetMsg.CallbackDelegate onLevelUpFailed)
        {
            Survivor = survivor;
            TrainingGrounds = trainingGrounds;

            LevelUpAction = onLevelUpSuccess;
            LevelUpFailedAction = onLevelUpFailed;

            OldRarity.ShowRarity(survivor.rarity, survivor.clazz);
            // Shows the current rarity beside the next one, for example 2 beside 3.
            NewRarity.ShowRarity(survivor.rarity + 1, survivor.clazz);
            SelectedTalentName.text = LanguageManager.Get("SurvivorTalentSelectName");
            SelectedDescription.text = LanguageManager.Get("SurvivorTalentSelectDescription");

            ConfirmButton.interactable = false;
            SelectedTalent = null;

            // The first option goes to button A; the second button and its separator texts show
            // only when a second option exists.
            TalentA.SetBuff(Survivor.talentOptions[0]);
                    
            if (Survivor.talentOptions.Length > 1)
            {
                OrText.gameObject.SetActive(true);
                ChooseText.gameObject.SetActive(true);
                TalentB.gameObject.SetActive(true);
                TalentB.SetBuff(Survivor.talentOptions[1]);
            }
            else
            {
                OrText.gameObject.SetActive(false);
                ChooseText.gameObject.SetActive(false);
                TalentB.gameObject.SetActive(false);
                // With a single option it is selected at once, so confirm is enabled without a
                // click.
                OnTalentSelected(Survivor.talentOptions[0]);
            }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            AnimationController.StartSequence();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        void Awake ()
        {
            // Handlers are attached once here and removed in OnDestroy, so repeated SetTalents
            // calls do not add more.
            TalentA.BuffSelected += OnTalentSelected;
            TalentB.BuffSelected += OnTalentSelected;
            ConfirmButton.onClick.AddListener(OnTalentConfirmed);
        }

        void OnDestroy()
        {
            ConfirmButton.onClick.RemoveListener(OnTalentConfirmed);
            TalentA.BuffSelected -= OnTalentSelected;
            TalentB.BuffSelected -= OnTalentSelected;
        }

        void OnTalentSelected (IBuff talent)
        {
            ConfirmButton.interactable = true;
            SelectedTalentName.text = talent.Name;
            SelectedDescription.text = talent.Description;
            SelectedTalent = talent;
        }

        void OnTalentConfirmed()
        {
            // Disable all input while processing. The parent level up display will handle re-enabling input
            // when the level up completes or fails.
            UIMgr.Instance.IsUILocked = true;
            // Disabling confirm stops a second submit while the request is pending.
            ConfirmButton.interactable = false;

            // A null training grounds, as passed by the level-up display's talent-only path,
            // upgrades the survivor directly; otherwise the training grounds produce the level-up
            // with the chosen talent.
            if(TrainingGrounds == null)
                Survivor.Upgrade(OnLevelUpSuccess, OnLevelUpFailed, SelectedTalent.Id);
            else
                TrainingGrounds.ProduceWithTalent(Survivor, true, SelectedTalent.Id, OnLevelUpSuccess, OnLevelUpFailed);

        }

        /// <summary>
        /// Unlocks the UI that OnTalentConfirmed locked, then forwards the response to the stored
        /// success callback if one was given.
        /// </summary>
        void OnLevelUpSuccess(NetMsg.Response response)
        {
            UIMgr.Instance.IsUILocked = false;

            if (LevelUpAction != null)
            {
                LevelUpAction(response);
            }
        }

        /// <summary>
        /// Mirrors the success path: unlocks the UI, then forwards the response to the stored
        /// failure callback if one was given.
        /// </summary>
        void OnLevelUpFailed(NetMsg.Response response)
        {
            UIMgr.Instance.IsUILocked = false;

            if (LevelUpFailedAction != null)
            {
                LevelUpFailedAction(response);
            }
        }
    }
}
