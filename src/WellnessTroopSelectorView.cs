/*
 * Draws the troop selector: a pooled list of toggles, a detail card and action buttons, all driven
 * by the controller's state. ShowSelector rebuilds the list when the panel opens. UpdateDisplay
 * runs after that and on each selection, filling the card and choosing which buttons or message
 * appear. Toggles report back through SelectSurvivor to the controller, which then calls
 * UpdateDisplay. The start and instant buttons call Produce on the controller.
 */
using ServerData.Commerce;
using TMPro;
using UI.Survivors;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Validation;


public class WellnessTroopSelectorView : MonoBehaviour {

    #region Properties

    public WellnessTroopSelectorController Controller { get; set; }

    #endregion

    #region Serialized Variables

    public WellnessSelectedTroopDisplay selectedTroopDisplay;

    public WellnessTroopToggle troopTogglePrefab;
    public RectTransform troopButtonRoot;

    public TMP_Text titleLabel;
    public TMP_Text emptyHealingText;
    public TMP_Text trainingText;
    public ToggleGroup toggleGroup;
    public WebSprite titleIcon;

    public GameObject actionButtonsGroup;
    public CostsDisplay costRoot;
    public SurvivorLevelUpButton levelUpButton;
    public BuyButton healingInstantButton;
    public BuyButton startButton;
    public ScrollRect scrollRect;
    #endregion

    #region Methods

    public void ShowSelector( SurvivorBase[] survivors ) {
        // Returns the previous rows to the pool before spawning new ones, so reopening does not
        // stack toggles.
        SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.RecycleAllChildren( troopButtonRoot );

        //If we don't show anyone, show a prompt for that.
        if ( survivors.Length == 0 ) {
            // Only the message for the current mode is shown, though both texts are filled.
            emptyHealingText.gameObject.SetActive( Controller.IsHealing );
            trainingText.gameObject.SetActive( !Controller.IsHealing );
            emptyHealingText.text = LanguageManager.Get( "WellnessNoSurvivorsToHeal" );
            trainingText.text = LanguageManager.Get( "WellnessNoSurvivorsToTrain" );
        }
        else {
            trainingText.gameObject.SetActive( false );
            emptyHealingText.gameObject.SetActive( false );

            //Ok then, lets fill the scrollview.
            for ( int i = 0; i < survivors.Length; i++ ) {
                // Every row shares toggleGroup, so at most one can be on, and each reports through
                // SelectSurvivor.
                WellnessTroopToggle toggle = SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.SpawnOnParent<WellnessTroopToggle>( troopTogglePrefab, troopButtonRoot );
                toggle.SetToggle( survivors[i], SelectSurvivor, toggleGroup, Controller.IsHealing );
            }
        }

        titleLabel.text = Controller.WellnessCenter.ActionText();
        titleIcon.ImageRef = Controller.WellnessCenter.building_icon;
        // Scrolls the list back to its start.
        scrollRect.horizontalNormalizedPosition = 0f;
        // The card starts blank because ShowSelector cleared the selection in the controller.
        selectedTroopDisplay.ResetDisplay();
    }

    public void UpdateDisplay() {

        if ( Controller.HasSelectedSurvivor ) {
            selectedTroopDisplay.SetTroop( Controller.SelectedSurvivor, Controller.IsHealing );

            actionButtonsGroup.gameObject.SetActive( true );

            // The plan supplies the premium price for the instant button, the time and resources
            // for the start button, and Amount, which decides whether the start button shows
            // during training.
            WellnessCenter.WellnessPlan plan = Controller.WellnessCenter.PlanFor( Controller.SelectedSurvivor );
            healingInstantButton.Set( LanguageManager.Get( "ButtonInstant" ), plan.Premium, false, OnInstantProduction, null );

            costRoot.Set( plan.Resources, true );
            startButton.Set( Controller.WellnessCenter.ActionText(), plan.Time, false, OnStartProduction, plan.Resources );


            // Healing mode always shows the instant and start buttons. In training mode the
            // survivor's state picks one of three layouts: max level, wounded, or trainable.
            if ( Controller.IsHealing ) {
                levelUpButton.gameObject.SetActive( false );
                healingInstantButton.gameObject.SetActive( true );
                startButton.gameObject.SetActive( true );
            }
            else if ( Controller.SelectedSurvivor.AtMaxLevel ) {
                trainingText.gameObject.SetActive( true );
                // Message precedence: the building at max level first, then a council survivor,
                // else the barracks message.
                if ( Controller.WellnessCenter.IsMaxLevel() ) {
                    trainingText.text = LanguageManager.Get( "WellnessSurvivorAtMaxLevel" );
                }
                else if ( Controller.SelectedSurvivor.Council ) {
                    trainingText.text = LanguageManager.Get( "WellnessCouncilChamberUpgrade" );
                }
                else {
                    trainingText.text = LanguageManager.Get( "WellnessSurvivorBarracksUpgrade" );
                }
                levelUpButton.gameObject.SetActive( false );
                healingInstantButton.gameObject.SetActive( false );
                startButton.gameObject.SetActive( false );
            }
            else if ( Controller.SelectedSurvivor.Wounded ) {
                trainingText.gameObject.SetActive( true );
                trainingText.text = LanguageManager.Get( "WellnessSurvivorWounded" );
                levelUpButton.gameObject.SetActive( false );
                healingInstantButton.gameObject.SetActive( false );
                startButton.gameObject.SetActive( false );
            }
            else {
                trainingText.gameObject.SetActive( false );
                levelUpButton.gameObject.SetActive( true );
                healingInstantButton.gameObject.SetActive( false );
                // In training mode the center came from OpenForTraining, so the cast yields the
                // TrainingGrounds.
                levelUpButton.SetButton( Controller.SelectedSurvivor,
                                         Controller.WellnessCenter as TrainingGrounds,
                                         Controller.OnProduceSuccessful,
                                         Controller.OnProduceFailure );
                // The start button is hidden when the plan's Amount is zero.
                startButton.gameObject.SetActive( plan.Amount != 0 );
            }
        }
        else {
            // With no selection, the buttons are hidden and the card is blanked.
            actionButtonsGroup.gameObject.SetActive( false );
            selectedTroopDisplay.ResetDisplay();
        }
    }

    public void SelectSurvivor( SurvivorBase survivor ) {
        Controller.SelectSurvivor( survivor );
    }

    void OnStartProduction() {
        Controller.Produce( false );
    }

    void OnInstantProduction() {
        Controller.Produce( true );
    }

    #endregion
}
