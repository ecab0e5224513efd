/*
 * Drives a HUD overlay for one building's running action, showing its timer and either a builder
 * icon or a state icon. It also switches between a speed-up button and a free button. One of the
 * two Set overloads must run before any button or ToggleView use, because they read the stored
 * timer and building without null checks. Start wires the button listeners and plays the
 * UIReaction enter animation. OnDestroy removes the listeners and plays the exit animation.
 */
using UnityEngine;

using UnityEngine.UI;
using TMPro;

using Core.UISystem;
using ServerData.Buildings;

public class BuildingHudDisplay : MonoBehaviour
{
	public Image builderIcon;
	public WebSprite myStateIcon;
	public TimerDisplay timerDisplay;
	public Slider timerSlider;
	public TextMeshProUGUI playerName;
	public Button myButton;
    public Button speedUpBtn;
    public Button freeBtn;
    
    private IBuildingManager buildingManager;
    private IBuilding building;

    // cached variables
    private AlvaTra.Timer timer;
    private UIReaction reaction;
    
	void Awake()
	{
        buildingManager = Character.Instance.BuildingManager;
	}

	void Start()
	{
        reaction = GetComponent<UIReaction>();

		// ReferenceEquals skips Unity's overloaded null check, so only fields left unassigned in
		// the inspector are skipped here.
		if(!ReferenceEquals(myButton, null))
		{
            myButton.onClick.AddListener(OpenBaseUIPanel);
		}

        if (!ReferenceEquals(speedUpBtn, null))
        {
            speedUpBtn.onClick.AddListener(OnSpeedupBuilding);
        }

        if (!ReferenceEquals(freeBtn, null))
        {
            freeBtn.onClick.AddListener(OnFreeButtonClick);
        }

		if(!ReferenceEquals(reaction, null))
		{
			reaction.DoReaction(UIReaction.UIEventType.Enter, 0f);
		}
	}

    private void OpenBaseUIPanel()
    {
        // The main button does not open a panel directly; it only re-runs ToggleView.
        ToggleView();
    }

    private void OnSpeedupBuilding()
    {
        // The free action is handed to the speed-up panel as its callback, so the panel can
        // trigger the same free request as freeBtn.
        SpeedUpPanel.View(timer, OnFreeButtonClick);
        Exit();        
    }
    
	private void Exit()
	{
        ToggleView();

		if(!ReferenceEquals(reaction, null))
		{
			reaction.DoReaction(UIReaction.UIEventType.Exit, 0f);
		}
	}

    private void OnFreeButtonClick()
    {
        // Needs a prior Set call; building is null until then.
        building.FreeAction();
    }

    private void OnFreeButtonResponse(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        building = buildingManager.GetBuilding(building.Id());

        BaseUIPanel.Show(building, false);
    }

	/// <summary>
	/// Setups the overlay for a building.
	/// </summary>
    public void Set(Builder targetBuilder)
	{
        // The Builder path shows the builder icon and hides the state icon, then refreshes the
        // button split at once.
        timer = targetBuilder.GetTimer();
        building = targetBuilder.GetBuilding();

        timerDisplay.Set(timer, null, null);

        builderIcon.gameObject.SetActive(true);
        myStateIcon.gameObject.SetActive(false);
      
        ToggleView();
    }

	/// <summary>
	/// Update the timer indicator on the button
	/// </summary>
    void Update()
    {
        // Runs every frame to keep freeBtn visible only while the timer is in its free-speedup
        // range. With no timer, inRange stays false and the button hides. SetActive is called only
        // when the state actually changes.
        if (ReferenceEquals(freeBtn, null))
        {
            return;
        }

        bool showFree = freeBtn.gameObject.activeSelf;
        bool inRange = false;
        if (this.timer != null) 
        {
            inRange = this.timer.InFreeSpeedupRange;
        }
        if (inRange && !showFree)
        {
            freeBtn.gameObject.SetActive(true);
        }
        else if (!inRange && showFree)
        {
            freeBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Setup HUD to display a specific state icon/timer.
    /// </summary>
    public void Set(IBuilding targetBuilding, AlvaTra.Timer buildingTimer)
	{
        // Unlike the Builder overload, this shows the building's action icon and does not call
        // ToggleView. Button visibility is then left to Update, which only manages freeBtn.
        timer = buildingTimer;
        building = targetBuilding;

        timerDisplay.Set(timer, null, null);

        builderIcon.gameObject.SetActive(false);
        myStateIcon.gameObject.SetActive(true);

        SetIcon(building.ActionIcon());
    }

    // Sets the icon to display on the HUD.
    private void SetIcon(ImageRef iconRef)
    {
        myStateIcon.ImageRef = iconRef;
    }

    // toggle the visibility of the speed up and free bttn
    public void ToggleView()
    {
        timerDisplay.gameObject.SetActive(true);

        // Exactly one of the two buttons is shown. The timer and both buttons are dereferenced
        // directly here.
        bool showFree = timer.InFreeSpeedupRange;
        speedUpBtn.gameObject.SetActive(!showFree);
        freeBtn.gameObject.SetActive(showFree);
    }

	void OnDestroy()
	{
		if(!ReferenceEquals(myButton, null))
		{
            myButton.onClick.RemoveAllListeners();
		}

        if (!ReferenceEquals(speedUpBtn, null))
        {
            speedUpBtn.onClick.RemoveAllListeners();
        }

        if (!ReferenceEquals(freeBtn, null))
        {
            freeBtn.onClick.RemoveAllListeners();
        }

		if(!ReferenceEquals(reaction, null))
		{
			reaction.DoReaction(UIReaction.UIEventType.Exit, 0f);
		}
	}
}
