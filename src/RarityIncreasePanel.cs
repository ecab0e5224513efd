/*
 * Lets the player pick one of a survivor's talent options. The static Set stores the survivor and
 * opens the panel. OnEnter binds up to two toggles to talentOptions, and TalentSelected records
 * the first toggle that is on and shows that talent's name and flavor. OnExit clears the survivor,
 * the selection and showPromotingAnimation. Confirming without a selection shows a short notice.
 */
using System;
using ServerData.Commerce;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using TMPro;

public class RarityIncreasePanel : UIPanel
{
	public BuyButton confirmBtn;
	public Button cancelBtn;
	public TextMeshProUGUI talentNameTxt;
	public TextMeshProUGUI talentDescTxt;
	public bool showPromotingAnimation;

	[Serializable]
	public class TalentIcon
	{
		public Toggle btn;
		public WebSprite img;
		public GameObject selectedImg;
	}

	
	public TalentIcon[] talents;
	private SurvivorBase _survivor;
	private Talent _selectedTalent;
	public TextMeshProUGUI orTxt;
	
	private static readonly LanguageManager.Key CONFIRM_TEXT = "RarityIncreasePanelConfirm";

	public override UIConfig.LayerNames Layer
	{
		get
		{
			return UIConfig.LayerNames.Confirmations;
		}
	}

	void Start()
	{
		confirmBtn.Configure()
			.Action(CONFIRM_TEXT)
			.OnClick(OnConfirmClick)
			.Go();
	}

	public static void Set(SurvivorBase survivor)
	{
		RarityIncreasePanel panel = UIMgr.Instance.FindPanel<RarityIncreasePanel>();
		// Must be stored before Open, because OnEnter reads it right away.
		panel._survivor = survivor;
		panel.Open();
	}


	protected override void OnEnter()
	{
		base.OnEnter();
		confirmBtn.Set("Confirm", null, false, null);
		
		talentNameTxt.text = "Talent Description"; 
		talentDescTxt.text = string.Empty;
		
		var survivorTalents = _survivor.talentOptions;
		for (int i = 0; i < talents.Length; i++)
		{
			talents[i].selectedImg.gameObject.SetActive(false);
		}
		
		// Assumes at least one talent option and at least two talent slots.
		talents[0].img.ImageRef = survivorTalents[0].icon;
		// Clearing listeners first keeps reopened panels from stacking duplicate handlers.
		talents[0].btn.onValueChanged.RemoveAllListeners();
		talents[0].btn.onValueChanged.AddListener(TalentSelected);
		
		if (survivorTalents.Length > 1)
		{
			orTxt.gameObject.SetActive(true);
			talents[1].btn.gameObject.SetActive(true);
			talents[1].img.ImageRef = survivorTalents[1].icon;
			talents[1].btn.onValueChanged.RemoveAllListeners();
			talents[1].btn.onValueChanged.AddListener(TalentSelected);
		}
		else//only one talent: toggle it so it shows as selected
		{
			// Changing isOn raises onValueChanged, so if the toggle was off, TalentSelected runs
			// and selects the only talent.
			talents[0].btn.isOn = !talents[0].btn.isOn;
			
			orTxt.gameObject.SetActive(false);
			talents[1].btn.gameObject.SetActive(false);

		}
	}

	protected override void OnExit()
	{
		_survivor = null;
		_selectedTalent = null;
		showPromotingAnimation = false;
	}

	private void OnConfirmClick()
	{
		if (_selectedTalent == null)
		{
			HudMessagePanel.Build()
				.Title("Notice")
				.Message("Please pick a talent")
				.ShowTime(2f)
				.Show();
			return;
		}
	}

	private void OnCancelClick()
	{
		Close();
	}

	public void TalentSelected(bool isClick)
	{
		for (int i = 0; i < talents.Length; i++)
		{
			if (talents[i].btn.isOn)
			{
				// Toggle index i maps to talentOptions[i]; the first toggle found on wins.
				_selectedTalent = _survivor.talentOptions[i];
				talentNameTxt.text = _selectedTalent.name;
				talentDescTxt.text = _selectedTalent.flavor;
				break;
			}
				
		}
	}

}
