/*
 * Runs the recruiting flow through three states. Tiers lists the character's search tiers.
 * Choosing a tier either shows locations or searches directly, and a successful search switches to
 * Survivors and fills the virtual list. Picking a survivor opens a detail view for recruiting or
 * stealing. Server calls lock the UI until they reply. OnExit unsubscribes, clears selections and
 * resets displays, so the next OnEnter starts again from tiers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ServerData.Commerce;
using static ServerData.Reward;
using UI;
using UI.Survivors;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Rng = UnityEngine.Random;
using TMPro;

public class RecruitPanel : UIPanel, ISelectionHandler<SurvivorBase>
{
	[Serializable]
	public class RecruitLocationList
	{
		public GameObject root;
		public RecruitLocationDisplay[] locations;
	}
	enum Mode
	{
		Tiers,
		Locations,
		Survivors
	}

	public override UIConfig.LayerNames Layer
	{
		get
		{
			return UIConfig.LayerNames.Popup;
		}
	}
	[Header("recruit List Group elements")]
	/// <summary>
	/// how survivors are viewed when in recruit mode.  only one vlist item will get updated at a time
	/// </summary>
	public VirtualList.AbstractVirtualList recruits;
	public TimerDisplay nextFreeSearchTimerDisplay;
	
	public BuyButton searchSurvivorsBtn;
	public TextMeshProUGUI currentSurvivorCountTxt;
	public CostsDisplay balanceDisplay;
	
	public TextMeshProUGUI headerTitleTxt;
	public TextMeshProUGUI subTitleTxt;
	
	public GameObject searchRoot;
	public RecruitSearchDisplay[] searchDisplays;
	public RecruitLocationList tierTwoLocations;
	public RecruitLocationList tierThreeLocations;
	
	public GameObject selectedObj;
	public RecruitDisplay selectedSurvivor;
	public BuyButton recruitBtn;
	
	public Button closeBtn, backBtn;
	public Button stealButton;
	public GameObject fullBaseObj;
	
	private RecruitSearchTier _selectedTier;
	private SurvivorBase.Class[] _selectedClasses;
	private Survivor _selectedSurvivor;
	
	/// <summary>
	/// OnCloseClick reads this to decide whether closing needs a confirmation.
	/// </summary>
	private Mode _mode = Mode.Tiers;
	private IBuildingManager buildingManager;

	public override void Awake()
	{
		base.Awake();
		// Cached once; used for the owned-survivor limit checks.
		buildingManager = Character.Instance.BuildingManager;
	}

	private void Start()
	{
		closeBtn.onClick.AddListener(OnCloseClick);
		backBtn.onClick.AddListener(OnBackClick);
		recruitBtn.SetOnClick(RecruitSelectedSurvivor);
		stealButton.onClick.AddListener(StealFromSelectedSurvivor);
		
		HideLocations();
	}

	protected override void OnEnter()
	{
		base.OnEnter();
		selectedObj.SetActive(false);

		// Added here and removed in OnExit, so the count updates only while the panel is open and
		// handlers don't stack across openings.
		Character.Instance.SurvivorsChanged += OnSurvivorsChanged;
		UpdateSurvivorCountDisplay();
		
		var food =  Character.Instance.MakeBalance(GameData.Instance.GetResource(ResourceDescription.Type.Food));
		var mats = Character.Instance.MakeBalance(GameData.Instance.GetResource(ResourceDescription.Type.Ammo));
		ICommerceCost[] balance = {food, mats};
		balanceDisplay.Set(balance, false);
		PopulateSearchTiers();
	}

	protected override void OnExit()
	{
		base.OnExit();
		
		selectedSurvivor.Cleanup();

		Character.Instance.SurvivorsChanged -= OnSurvivorsChanged;

		recruits.Clear();
		
		HideLocations();
		
		for (int i = 0; i < searchDisplays.Length; i++)
		{
			searchDisplays[i].Reset();
		}
		
		_selectedSurvivor = null;
		_selectedClasses = null;
		_selectedTier = null;
	}

	#region ISelectable<SurvivorBase>
	public void HandleSelection(SurvivorBase survivor)
	{
		// The cast assumes every selected item is a Survivor.
		_selectedSurvivor = (Survivor) survivor;
		selectedObj.SetActive(true);
		selectedSurvivor.Set(_selectedSurvivor);
		recruitBtn.Set("Recruit", null, false, null);
	}
	#endregion

	#region Search
	
	private void PopulateSearchTiers()
	{
		_mode = Mode.Tiers;
		subTitleTxt.text = null;
		
		var tiers = Character.Instance.recruitSearchTiers;
		// Example: 3 tiers and 4 displays shows 3 and hides the 4th; 5 tiers and 4 displays shows
		// only the first 4 tiers.
		var min = Mathf.Min(tiers.Count, searchDisplays.Length);
		searchRoot.SetActive(true);
		for (int i = 0; i < min; i++)
		{
			var tier = tiers[i];
			var display = searchDisplays[i];
			display.gameObject.SetActive(true);
			display.Set(tier, SelectTier);
		}
		for (int j = min; j < searchDisplays.Length; j++)
		{
			searchDisplays[j].gameObject.SetActive(false);
		}
	}

	private void SelectTier(RecruitSearchTier tier)
	{
		_selectedTier = tier;
		stealButton.interactable = tier.CanSteal;
		
		// Example: minimumTemplates 1 shows tier-three locations, 2 shows tier-two locations, and
		// 3 searches at once, with _selectedClasses left as it is.
		if (tier.minimumTemplates <= 1)
		{
			ShowLocations(tierThreeLocations);
		}
		else if (tier.minimumTemplates <= 2)
		{
			ShowLocations(tierTwoLocations);
		}
		else
		{
			FindRecruits();
		}
	}
	
	private void ShowLocations(RecruitLocationList list)
	{
		_mode = Mode.Locations;
		subTitleTxt.text = LanguageManager.Get("RecruitSubTitleLocationTxt");
		searchRoot.SetActive(false);
		list.root.SetActive(true);
		for (int i = 0; i < list.locations.Length; i++)
		{
			var display = list.locations[i];
			// display is declared inside the loop, so each lambda captures its own location.
			display.button.Set(_selectedTier.searchCosts, true,
				() => SelectLocation(display));
		}
	}

	private void SelectLocation(RecruitLocationDisplay location)
	{
		_selectedClasses = location.allowedClasses;
		FindRecruits();
	}

	private void OnSurvivorsChanged()
	{
		UpdateSurvivorCountDisplay();
	}

	private void UpdateSurvivorCountDisplay()
	{
		var owned = Character.Instance.survivors.Count;
		var max = buildingManager.SurvivorManagement().MaxOwnedSurvivors;
		currentSurvivorCountTxt.text = LanguageManager.Get("SurvivorCount", owned, max);
	}

	private bool AtSurvivorLimit()
	{
		var owned = Character.Instance.survivors.Count;
		var max = buildingManager.SurvivorManagement().MaxOwnedSurvivors;
		// Owning exactly the maximum already counts as full.
		return owned >= max;
	}

	private void FindRecruits()
	{
		if (!AtSurvivorLimit())
		{
			DoFindRecruits();
		}
		else if (_selectedTier.CanSteal)
		{
			ConfirmationPopupPanel.Build().TTitle("RecruitFullWarnTitle")
				.TMessage("RecruitFullWarnBody")
				.UseBigConfirm(false)
				.OnConfirm(this.DoFindRecruits)
				.Show();
		}
		else
		{
			ConfirmationPopupPanel.Build().TTitle("RecruitFullLateTitle")
				.TMessage("RecruitFullLateBody")
				.Show();
		}
	}
	
	private void DoFindRecruits()
	{
		// Locks the UI; OnFindRecruitsSuccess releases the lock on success.
		UIMgr.Instance.IsUILocked = true;
		SurvivorMessages.FindRecruits(_selectedTier.id, _selectedClasses,
			OnFindRecruitsSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}
	#endregion

	private void OnFindRecruitsSuccess(NetMsg.Response response)
	{
		_mode = Mode.Survivors;
		subTitleTxt.text = LanguageManager.Get("RecruitSubTitleSurvivorTxt");
		searchRoot.SetActive(false);
		HideLocations();
		UIMgr.Instance.IsUILocked = false;
		RecruitResponse todo = new RecruitResponse();
		response.DeserializeInto(todo);
		recruits.SetSource(new VirtualList.SimpleSource<Survivor, SurvivorIconDisplay>(todo.recruits));
	}

	private void OnCloseClick()
	{
		// Closing in Survivors mode discards the search results, so the player must confirm.
		if (_mode == Mode.Survivors)
		{
			ConfirmationPopupPanel.Build().TTitle("RecruitCloseConfirmTitle")
				.TMessage("RecruitCloseConfirmBody")
				.UseBigConfirm(false)
				.OnConfirm(Close)
				.Show();
		}
		else
		{
			Close();
		}
	}
	
	private void OnBackClick()
	{
		selectedObj.SetActive(false);
		selectedSurvivor.Cleanup();
	}

	private void HideLocations()
	{
		tierTwoLocations.root.SetActive(false);
		tierThreeLocations.root.SetActive(false);
	}

	private void RecruitSelectedSurvivor()
	{
		if (!AtSurvivorLimit())
		{
			DoRecruitSurvivor(_selectedSurvivor);
		}
		else
		{
			ConfirmationPopupPanel.Build().TTitle("RecruitFullLateTitle")
				.TMessage("RecruitFullLateBody")
				.Show();
		}
	}
	
	private void DoRecruitSurvivor(Survivor survivor)
	{
		// The id is kept so the updated survivor can be looked up from Character after
		// acquisition.
		int survivorId = survivor.id;
		UIMgr.Instance.IsUILocked = true;
		survivor.Acquire(_selectedTier.id, r =>
		{
			UIMgr.Instance.IsUILocked = false;
			var updatedSurvivor = Character.Instance.FindSurvivor(survivorId);
			SurvivorsDetailsPanel.ShowDetails(updatedSurvivor, false, null, -1);
			Close();
		}, ErrorPanel.DoStandardErrorUnlockUI);
	}

	private void StealFromSelectedSurvivor()
	{
		UIMgr.Instance.IsUILocked = true;
		// Uses the survivor picked in HandleSelection and the current tier; the button's
		// interactable state follows tier.CanSteal.
		SurvivorMessages.StealFromRecruit(_selectedSurvivor.id, _selectedTier.id,
			OnStealFromRecruitSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}

	private void OnStealFromRecruitSuccess(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		EphemeralResponse todo = new EphemeralResponse();
		response.DeserializeInto(todo);
		// Rewards open only when present; the panel closes either way.
		if (todo.HasRewards())
		{
			// Show stolen rewards
			ExcitingPanel.OpenWithRewards(todo.rewards.ToArray());
		}
		Close();
	}
}
