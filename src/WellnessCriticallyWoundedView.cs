/*
 * Renders the critically wounded popup from the controller's hospital and survivor. Show sets the
 * title text and icon, and UpdateDisplay fetches the hospital's plan to set the instant, start and
 * cost widgets and the survivor display. Both need Controller assigned and the controller's Show
 * called first. Instant and start clicks call Produce with true or false, and eject asks for
 * confirmation before ejecting.
 */
using AlvaTra;
using UnityEngine;
using ServerData.Commerce;

using TMPro;
using UnityEngine.UI;

public class WellnessCriticallyWoundedView : MonoBehaviour
{
    public WellnessSelectedTroopDisplay selectedTroopDisplay;
    public Button ejectButton;
    public CostsDisplay costRoot;
    public BuyButton instantButton;
    public BuyButton startButton;
    public TMP_Text titleLabel;
    public WebSprite titleIcon;

    public WellnessCriticallyWoundedController Controller { get; set; }

    public void Show()
    {
        titleLabel.text = Controller.Hospital.ActionText();
        titleIcon.ImageRef = Controller.Hospital.building_icon;
    }

    public void UpdateDisplay()
    {
        WellnessCenter.WellnessPlan plan = Controller.Hospital.PlanFor(Controller.WoundedSurvivor);
        
        instantButton.Set(LanguageManager.Get("ButtonInstant"), plan.Premium, false, OnInstantHealing, null);
        costRoot.Set(plan.Resources, true);
        startButton.Set(Controller.Hospital.ActionText(), plan.Time, false, OnStartHealing, plan.Resources);
        selectedTroopDisplay.SetTroop(Controller.WoundedSurvivor, true);
    }

    void Awake()
    {
        // The listener is added in Awake and removed in OnDestroy, so it stays registered once for
        // the object's lifetime.
        ejectButton.onClick.AddListener(EjectSurvivor);
    }

    void OnDestroy()
    {
        ejectButton.onClick.RemoveListener(EjectSurvivor);
    }
    
    void OnStartHealing()
    {
        Controller.Produce(false);
    }

    void OnInstantHealing()
    {
        Controller.Produce(true);
    }

    void EjectSurvivor()
    {
        ConfirmationPopupPanel.Build()
            .Title("Are you sure?")
        .Message("Kick "+Controller.WoundedSurvivor.Name()+"?")
        .OnConfirm(() => 
        {
            Controller.EjectSurvivor();
        })
        .Show();
    }
}
