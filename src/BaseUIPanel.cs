/*
 * Runs the popup for a selected building. The static entry points (Show, StartDelayedShow, Hide,
 * IsShowing) look up the single panel instance through UIMgr. Show loads the building's state,
 * action delegate, description and timer into fields, then either runs one automatic free, upgrade
 * or action step or opens the panel. While open, the panel listens to the character's building and
 * timer change events and redraws its text, buttons and badges from the cached building. For
 * resource-producing buildings, Update polls a passive production tracker about once a second.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using ServerData.Buildings;
using ServerData.Commerce;
using Timer = AlvaTra.Timer;
using TMPro;
using UI.FloatyText;
using UI;
using Validation;

public class BaseUIPanel : UIPanel
{
    /// <summary>
    /// Localisation keys whose Resolved text fills the build button label and the instant-cost
    /// caption. Level 0 picks the build key and any higher level picks the upgrade key.
    /// </summary>
    private static readonly LanguageManager.Key _baseActionBuildText = "BaseActionBuild";
    private static readonly LanguageManager.Key _baseActionUpgradeText = "BaseActionUpgrade";
    private static readonly LanguageManager.Key _buildingSpeedupText = "SpeedUpPanelInstant";
    
    [Header("Standard Group")]
    public Button bldgInfoBtn;

	/// <summary>
	/// GetContainers caches each button's parent object in the matching private container field.
	/// UpdateButtons shows and hides those containers, not the buttons themselves.
	/// </summary>
	[Required(1, "BaseUIPanel requires a Build button", false, false)]	public Button		buildBtn;				private GameObject buildContainer; 
    [Required(1, "BaseUIPanel requires a Action button", false, false)]  public Button       actionBtn;              private GameObject actionContainer;
    [Required(1, "BaseUIPanel requires a Speedup button", false, false)]  public Button       speedUpBtn;             private GameObject speedUpContainer;
    [Required(1, "BaseUIPanel requires a Instant button", false, false)]  public SimpleBuyButton instantBtn;          public WebSprite actionImg;        private GameObject instantContainer;
	[Required(1, "BaseUIPanel requires a Build button text", false, false)]	public TextMeshProUGUI	buildButtonText;
    [Required(1, "BaseUIPanel requires a Action button text", false, false)]  public TextMeshProUGUI actionButtonTxt;
    [Required(1, "BaseUIPanel requires a Speedup button text", false, false)]  public TextMeshProUGUI speedupButtonTxt;
	[Required(1, "BaseUIPanel requires a Instant button text", false, false)]	public TextMeshProUGUI	instantCostTxt;
	[Required(1, "BaseUIPanel requires a Instant cost item", false, false)]	public CostItem	        instantCostItem;

    [Header("Notification Group")]
    public NotificationIcon buildNotification;
    public NotificationIcon actionNotification;

    public Transform floatyHolder;
    
    /// <summary>
    /// Static hooks raised by DeselectBuilding and SelectBuilding. Show fires deselect first and
    /// then select with the newly loaded building, so listeners can clear the old selection before
    /// marking the new one.
    /// </summary>
    public static Action OnBuildingDeselected;
    public static Action<IBuilding> OnBuildingSelected;

    public UIReaction clickReaction;

    /// <summary>
    /// Delegate fetched from the building in SetPanelInfo. The action button invokes it, and so
    /// does Show when the building asks to auto-complete its action. After Reset it is null, and
    /// dispatching then does nothing.
    /// </summary>
    UnityAction _buildingAction;

    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    /// <summary>
    /// Snapshot of the shown building, filled by SetPanelInfo. _timer is only assigned when the
    /// building has a timer; Show calls Reset first, so a building shown without a timer leaves it
    /// null.
    /// </summary>
    BuildingState   _buildingState;
    BuildingDesc    _buildDesc;
    IBuilding      _building;
    Timer           _timer;
    IBuildingManager buildingManager;

    [Header("Button Groups")]
    public GameObject standardBtnGrp;

    /// <summary>
    /// Used only for ResourceProduction buildings. currentTime sums frame time so Update checks the
    /// tracker roughly once per second.
    /// </summary>
    private PassiveProductionTracker passiveProductionTracker = new PassiveProductionTracker();
    private float currentTime = 0.0f;
    
    /// <summary>
    /// Runs a coroutine on the panel itself that waits 0.33 s and then calls Show with the
    /// building.
    /// </summary>
    public static void StartDelayedShow(Building building) {
        BaseUIPanel panel = UIMgr.Instance.FindPanel<BaseUIPanel>();

        panel.StartCoroutine(panel.DelayShow(building));
    }

    IEnumerator DelayShow(Building building) {
        yield return new WaitForSeconds(.33f);

        Show(building);
    }

    /// <summary>
    /// Wires four button listeners once. The instant button gets its callback through
    /// SimpleBuyButton.Set in UpdateButtons instead. GetContainers must run before any
    /// UpdateButtons call, because the container fields start out null.
    /// </summary>
    public override void Awake() {
        base.Awake();

        bldgInfoBtn.onClick.AddListener(OnInfoClick);
		buildBtn.onClick.AddListener(OnBuildButtonClicked);
		speedUpBtn.onClick.AddListener(OnSpeedUpClicked);
		actionBtn.onClick.AddListener(DispatchBuildingActionAndClose);

        
		GetContainers();
        buildingManager = Character.Instance.BuildingManager;
    }

    private void GetContainers ()
    {
		buildContainer = buildBtn.transform.parent.gameObject;
        speedUpContainer = speedUpBtn.transform.parent.gameObject;
        actionContainer = actionBtn.transform.parent.gameObject;
		instantContainer = instantBtn.transform.parent.gameObject;
    }

    /// <summary>
    /// RemoveAllListeners also drops any listener that other code added to these buttons.
    /// </summary>
    protected override void OnDestroy()
    {
		base.OnDestroy ();

		bldgInfoBtn.onClick.RemoveAllListeners();
		buildBtn.onClick.RemoveAllListeners();
        speedUpBtn.onClick.RemoveAllListeners();
        actionBtn.onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Order matters here. alreadyShowing is read before Reset clears _building, and SetPanelInfo
    /// must load the new building before the auto-complete checks, because those checks act on the
    /// panel's fields. Only the first matching auto-complete branch runs, and it returns without
    /// opening the panel.
    /// </summary>
    public static void Show (IBuilding building, bool completeAction = false)
    {
        BaseUIPanel panel = UIMgr.Instance.FindPanel<BaseUIPanel>();

        // Reference comparison. If the panel holds nothing, the first test is false for any
        // non-null building, so Symbol is never called on null.
        bool alreadyShowing = building == panel._building && building.Symbol() == panel._building.Symbol();

		panel.Reset();
		panel.SetPanelInfo (building);

		// Free completion ends in FreeAction. Auto-upgrade goes through OnBuildButtonClicked,
		// which closes the panel. Auto-action invokes the cached delegate.
		if (building.ShouldFreeCompleteBuildingUpgrade())
		{
			panel.OnFreeButtonClick();
			return;
		}
		
		if (building.ShouldAutoCompleteBuildingUpgrade())
		{
			panel.OnBuildButtonClicked();
			return;
		}
		
		if (building.ShouldAutoCompleteBuildingAction())
		{
			panel.DispatchBuildingAction();
			return;
		}
		
		panel.DeselectBuilding();
		panel.SelectBuilding();

		// Entered means the panel is already open. Switching to a different building replays the
		// exit/enter animation, and its coroutine calls OnEnter to redraw. Tapping the same
		// building again plays nothing. A closed panel opens and plays the enter reaction.
		if (panel.Entered) {
            if (!alreadyShowing)
    			panel.StartCoroutine(panel.DoReaction());

		} else {
    		panel.Open();
    		panel.clickReaction.DoReaction(UIReaction.UIEventType.Enter);
    	}
    }

    private void DeselectBuilding()
    {
        if (BaseUIPanel.OnBuildingDeselected != null)
		    BaseUIPanel.OnBuildingDeselected();
    }
    
    private void SelectBuilding()
    {
        if (BaseUIPanel.OnBuildingSelected != null)
		    BaseUIPanel.OnBuildingSelected(this._building);
    }
    
    /// <summary>
    /// The action runs before Close, so it still sees the cached building state.
    /// </summary>
    private void DispatchBuildingActionAndClose()
    {
    	DispatchBuildingAction();
    	Close();
    }

	void DispatchBuildingAction ()
    {
        if (_buildingAction != null) {
            _buildingAction.Invoke();
        }
    }

    /// <summary>
    /// Acts only when the panel is open.
    /// </summary>
    public static void Hide ()
    {
    	BaseUIPanel panel = UIMgr.Instance.FindPanel<BaseUIPanel>();
    	if (panel.Entered) {
    		panel.DeselectBuilding();
    		panel.Close();
    	}
    }
    
    /// <summary>
    /// False whenever the panel is closed, even if it still holds this building, because closing
    /// does not clear _building.
    /// </summary>
    public static bool IsShowing (IBuilding building)
    {
        BaseUIPanel panel = UIMgr.Instance.FindPanel<BaseUIPanel>();

        if (!panel.Entered)
    		return false;
    		
    	return panel._building == building;
    }
    
    /// <summary>
    /// OnForceUpdateDisplays also calls this with the already cached building, to pick up changes.
    /// The description is looked up by the building's symbol.
    /// </summary>
    private void SetPanelInfo ( IBuilding building )
    //  Set all the buttons after we get a building
    {
        _building = building;

        _buildingState = building.GetBuildingState();
        _buildingAction = building.GetBuildingAction();
        _buildDesc = Character.Instance.BuildingDescForSymbol(building.Symbol());

        if (_building.HasTimer())
            _timer = _building.GetTimer();

        InitPassiveTracker(building);
    }

    /// <summary>
    /// A production building restarts the one-second counter at zero. Any other building stops the
    /// tracker, so Update skips it.
    /// </summary>
    private void InitPassiveTracker(IBuilding myBuilding)
    {
        ResourceProduction resourceProduction = myBuilding as ResourceProduction;
        if (resourceProduction != null) {
            passiveProductionTracker.Set(resourceProduction);
            currentTime = 0;
        } else {
            passiveProductionTracker.Stop();
        }
    }

    /// <summary>
    /// Example: at 60 fps deltaTime is about 0.0167, so currentTime reaches 1 after about 60
    /// frames; one check then runs and the counter goes back to 0, dropping any overshoot.
    /// </summary>
    public void Update()
    {
        if (!passiveProductionTracker.IsInit || passiveProductionTracker.IsComplete) return;

        currentTime += Time.deltaTime;
        if (currentTime >= 1) {
            currentTime = 0;
            passiveProductionTracker.CheckForResourceAccumulation();
        }
    }
    
    private void VerifyFreeButtonOnSpeedup()
    //  We have to check for free out after we set the panel, cause the timer doesn't exist before.
    {
        if (!object.ReferenceEquals(speedUpBtn, null))
			if (_building != null && _building.HasTimer())
			{
				Timer timer = _building.GetTimer();
				
				bool isFree = speedUpBtn.gameObject.activeSelf;
				if (timer.InFreeSpeedupRange && !isFree)
				    UpdateDisplays();

				else if (!timer.InFreeSpeedupRange && isFree)
				    UpdateDisplays();
			}
    }

    /// <summary>
    /// Plays exit, waits 0.3 s, plays enter, then calls OnEnter so subscriptions and displays
    /// refresh for the newly loaded building.
    /// </summary>
    IEnumerator DoReaction()
    {
        clickReaction.DoReaction(UIReaction.UIEventType.Exit);
        yield return new WaitForSeconds(.3f);
        clickReaction.DoReaction(UIReaction.UIEventType.Enter);

        OnEnter();
    }

    /// <summary>
    /// Every display method dereferences _building, so after Reset the panel must be reloaded
    /// through SetPanelInfo before anything is redrawn.
    /// </summary>
    public void Reset ()
    {
        _buildingAction = null;
        _buildingState = BuildingState.Invalid;
        _building = null;
        _timer = null;
        passiveProductionTracker.Stop();
    }

    /// <summary>
    /// Unsubscribing before subscribing keeps exactly one handler on each event, even though
    /// DoReaction calls OnEnter again while the panel stays open.
    /// </summary>
    protected override void OnEnter()
    {
        base.OnEnter();
        Character.Instance.BuildingsChanged -= OnForceUpdateDisplays;
        Character.Instance.TimersChanged -= OnForceUpdateDisplays;
        Character.Instance.BuildingsChanged += OnForceUpdateDisplays;
        Character.Instance.TimersChanged += OnForceUpdateDisplays;
        UpdateDisplays();
    }

    private void OnForceUpdateDisplays()
    {
        SetPanelInfo(_building);
        UpdateDisplays();
    }

    private void OnInfoClick( )
    {
        BuildingInfoPanel.DisplayInfo( _building );
    }

    /// <summary>
    /// All three steps read _building, so it must be set before this is called.
    /// </summary>
    public void UpdateDisplays()
    {
        UpdateTextDisplay();
        UpdateButtons();
        UpdateNotifications();
    }

    public void UpdateTextDisplay()
    {
        actionButtonTxt.text = _building.ActionText();
        buildButtonText.text = _building.Level() == 0 ? _baseActionBuildText.Resolved : _baseActionUpgradeText.Resolved;
        instantCostTxt.text = _buildingSpeedupText.Resolved;
    }
    
    /// <summary>
    /// The action container needs a built building (level above 0) that has an action. The instant
    /// and speed-up containers both follow whether a timer exists. When there is a timer, the
    /// instant cost is rebuilt from the timer on every refresh and bound to OnInstantButtonClicked.
    /// </summary>
    public void UpdateButtons()
	{
		buildContainer.SetActive(_building.CanBuildOrUpgrade());
        actionContainer.SetActive(_building.Level() > 0 && _building.HasBuildingAction());

	    actionImg.ImageRef = _building.ActionIcon();

		bool hasTimer = _building.HasTimer ();
		instantContainer.SetActive (hasTimer);
		speedUpContainer.SetActive (hasTimer);
        
		if (hasTimer) {
			ICommerceCost instantCost = _building.GetTimer ().MakeCompleteCost ();
			instantBtn.Set (new ICommerceCost[] { instantCost }, OnInstantButtonClicked, false);
			instantCostItem.Set (instantCost, true);
		}
	}
	
	void SetProductionLabel (Character chr, string key, TextMeshProUGUI label, BuildingDesc.Level rpLevel) {
		float prodValue = (rpLevel).GetConstraint(key);
		int permittedBuildings = buildingManager.NumberOfBuildings(key);
		bool lockedByTownhall = permittedBuildings < prodValue;
		label.text = permittedBuildings.ToString() + "/" + prodValue;
        label.color = lockedByTownhall ? Color.white : Color.red;
	}
    
    /// <summary>
    /// The action badge shows the building's notification count. The build badge shows a shriek
    /// when the building reports it is ready to upgrade.
    /// </summary>
    private void UpdateNotifications()
    {
        actionNotification.SetCount( _building.GetBuildingNotifications() );
        buildNotification.SetShriek(_building.IsReadyToUpgrade());
    }
    
    /// <summary>
    /// Mirrors OnEnter: plays the exit reaction, fires the deselect hook and drops both change
    /// subscriptions before the base exit.
    /// </summary>
    protected override void OnExit()
    {
        clickReaction.DoReaction(UIReaction.UIEventType.Exit);
        DeselectBuilding();
        Character.Instance.BuildingsChanged -= OnForceUpdateDisplays;
        Character.Instance.TimersChanged -= OnForceUpdateDisplays;
        base.OnExit();
    }

    /// <summary>
    /// Passes the timer to SpeedUpPanel with OnFreeButtonClick as its free callback, then closes
    /// this panel. Does nothing if the building has no timer.
    /// </summary>
    private void OnSpeedUpClicked ()
    {
		if (_building.HasTimer () == false)
			return;
        Timer timer = _building.GetTimer();
        SpeedUpPanel.View(timer, OnFreeButtonClick);
        Close();
    }

    /// <summary>
    /// Locks the UI before the building's instant action. This method does not release the lock.
    /// </summary>
    private void OnInstantButtonClicked ()
    {
    	UIMgr.Instance.IsUILocked = true;
        _building.InstantAction();
    }

    void OnUseResponse (NetMsg.Response response)
    {
    	UIMgr.Instance.IsUILocked = false;
        Show(_building);
    }
    
    private void OnFreeButtonClick()
    {
    	UIMgr.Instance.IsUILocked = true;
        _building.FreeAction();
    }
        
    void OnFreeButtonResponse (NetMsg.Response response)
    {
    	UIMgr.Instance.IsUILocked = false;
        FloatyTextManager.instance.ShowUIText(
            new FloatyTextData(string.Format("{0} upgrade\ncompleted", _building.Desc().name), floatyHolder.position, 2, new Vector3(0, 20, 0), TextStylerTWD.StyleType.LargeBody,
                new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2)),
                new FloatyTextColorEffect(Color.white, new Color(1, 1, 1, 0))
            ));
    }
    
    /// <summary>
    /// Runs only if the manager still knows the building's id; dummy then receives the manager's
    /// instance. Built, Upgraded and Deleted go to CompleteBuild. Any other state starts an upgrade
    /// with the next free builder, or shows a floaty text when no builder is free. The panel closes
    /// in all three cases.
    /// </summary>
    private void OnBuildButtonClicked ()
    {
        IBuilding dummy = null;
        if (buildingManager.TryGetBuilding(_building.Id(), ref dummy))
        {
            if (_buildingState == BuildingState.Built || _buildingState == BuildingState.Upgraded || _buildingState == BuildingState.Deleted)
                CompleteBuild();

            else if (Character.Instance.HasFreeBuilder())
                UpgradeBuildingPanel.Upgrade(Character.Instance.GetNextFreeBuilder(), dummy, _buildingState);
            
            else
                FloatyTextManager.instance.ShowUIText(
                    new FloatyTextData(LanguageManager.Get("FloatyNoFreeBuilders"), floatyHolder.position, 2, new Vector3(0, 20, 0), TextStylerTWD.StyleType.LargeBody_Bold,
                        new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2)),
                        new FloatyTextColorEffect(UIConfig.UIColor.PrimaryText, new Color(1, 1, 1, 0))
                    ));

            Close();
        }
    }
    
    /// <summary>
    /// Acts only when the cached timer has finished. _timer is cleared before Complete so this
    /// timer is not completed twice. The message template is picked now: Upgraded gives "{0}
    /// upgrade\ncomplete", Deleted gives the demolition text, and any other state gives the bare
    /// name. Errors go to ErrorPanel.DoStandardErrorUnlockUI.
    /// </summary>
    private void CompleteBuild ()
    {
        if (_timer.IsComplete) {
            Timer myTimer = _timer;
            _timer = null;
            string msg = "{0}";

            if (_buildingState == BuildingState.Upgraded)
                msg = "{0} upgrade\ncomplete";
            else if (_buildingState == BuildingState.Deleted)
                msg = "{0} demolition\ncomplete";
            
            UIMgr.Instance.IsUILocked = true;
            myTimer.Complete(response => OnCompleteResponse(msg), ErrorPanel.DoStandardErrorUnlockUI);
        }
    }
    
    /// <summary>
    /// Releases the lock set in CompleteBuild. The floaty text is placed at floatyHolder, formatted
    /// with the building name, scaled from 1x to 2x and faded to transparent.
    /// </summary>
    private void OnCompleteResponse (string msg)
    {
        UIMgr.Instance.IsUILocked = false;
        FloatyTextManager.instance.ShowUIText(
            new FloatyTextData(string.Format(msg, _buildDesc.name), floatyHolder.position, 2, new Vector3(0, 20, 0), TextStylerTWD.StyleType.NormalBody_Italic,
                new FloatyTextScaleEffect(Vector3.one, new Vector3(2,2,2)),
                new FloatyTextColorEffect(UIConfig.UIColor.SecondaryText, new Color(1, 1, 1, 0))
            ));
    }
}
