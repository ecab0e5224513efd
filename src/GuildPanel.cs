using System;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalreRia.Guilds;

public class GuildPanel : UIPanel
{
	/// <summary>
	/// Hosts three sub-panels (join, create, view); only one is shown at a time.
	/// </summary>
	public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }
	
	public GuildCreatePanel		guildCreateState;
	public GuildViewPanel		guildViewState;
	public GuildJoinPanel		guildJoinState;
	
	public TextMeshProUGUI		guildPanelTitleTxt;
	public Toggle				guildJoinTab;
	public Toggle				guildCreateTab;
	public TextMeshProUGUI		guildJoinText;
	public TextMeshProUGUI		guildCreateText;
	public CanvasGroup			guildtabGroup;
	public Button				closeButton;
	
	/// <summary>Local class for the different guild button states</summary>
	public enum GuildState
	{
		JOIN,
		CREATE,
		VIEW
	}
	
	/// <summary>Sets the active status of the 2 visible tabs</summary>
	private void SetTabsActive(bool setActive)
	{
		guildCreateTab.gameObject.SetActive(setActive);
		guildJoinTab.gameObject.SetActive(setActive);
	}
	
	/// <summary>Called when the active sub-panel is to change</summary>
	public void SetGuildState(GuildState currGuildState)
	{
		// The join and create tabs show only while the player has no guild; the view state hides
		// them.
		switch(currGuildState)
		{
		case GuildState.JOIN:
			guildCreateState.Hide();
			guildViewState.Hide();
			guildJoinState.Show(String.Empty);
			
			SetTabsActive(true);
			break;
		
		case GuildState.CREATE:
			guildCreateState.Show();
			guildViewState.Hide();
			guildJoinState.Hide();
			
			SetTabsActive(true);
			break;
			
		case GuildState.VIEW:
			guildCreateState.Hide();
			guildViewState.Show();
			guildJoinState.Hide();
			
			SetTabsActive(false);
			break;
		}
	}
	
	public void SearchGuild(string searchTerm)
	{
		// An empty search term leaves the current state unchanged.
		if(searchTerm != String.Empty)
		{
			guildCreateState.Hide();
			guildViewState.Hide();
			guildJoinState.Show(searchTerm);
			
			SetTabsActive(true);
		}
	}
	
	/// <summary>Event handler for when the guild changes</summary>
	private void OnGuildChanged()
	{
		CheckGuildStatus();
	}
	
	/// <summary>Checks the player guild status so the correct panel is visible</summary>	
	private void CheckGuildStatus()
	{
		//Are we in any guild?
		if(Account.Instance.guildInfo.guildID == 0)		{	SetGuildState(GuildState.JOIN);				}
		else											{	SetGuildState(GuildState.VIEW);				}
	}
	
	/// <summary>Called on panel visible</summary>
	protected override void OnEnter()
	{
		base.OnEnter();
		
		// The listener is added on each enter and removed in OnExit, so repeated opens do not
		// stack it.
		closeButton.onClick.AddListener(Close);

		CheckGuildStatus();
	}
	
	/// <summary>Clear the event delegate on exit and hide any view that was active</summary>
	protected override void OnExit()
	{
		closeButton.onClick.RemoveAllListeners();
		
		guildViewState.Hide();
		guildJoinState.Hide();
		guildCreateState.Hide();

		base.OnExit();
	}
	
	/// <summary>Adds the tab event handlers</summary>
	private void Start()
	{
		// This is set before the listeners are added, so it does not trigger a state change here.
		guildJoinTab.isOn = true;
		
		// The handlers ignore the toggle value, so the state is set on both switch-on and
		// switch-off.
		guildJoinTab.onValueChanged.AddListener(delegate(bool a){ SetGuildState(GuildState.JOIN);		});
		guildCreateTab.onValueChanged.AddListener(delegate(bool a){ SetGuildState(GuildState.CREATE);	});
	}
}
