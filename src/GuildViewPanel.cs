/*
 * Shows the current guild's roster, details and, for the leader, management controls inside
 * GuildPanel. Show resets the sub-views and sends two server requests. GetMembers rebuilds the
 * roster from pooled GuildListMembersPrefab rows, sorted by rank and then power, and sums the
 * members' power. GetDetails fetches the name, message of the day and enrollment state. The
 * enrollment state lives in _guildType, is cycled by the arrow buttons and is mirrored into the
 * enrollmentState string that SetGuildEnrollment sends. Leaving and disbanding go through
 * confirmation popups and return the parent panel to its join state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using TalreRia.Guilds;

public class GuildViewPanel : MonoBehaviour
{
	[Header("Roster Prefabs and Root")] public RectTransform	guildMemberRoot;
	public GuildListMembersPrefab	guildMemberPrefab;
	public GuildPanel				guildParentPanel;
	public CanvasGroup				viewStateCanvas;
	public TextMeshProUGUI			guildMembersCount;
	public TextMeshProUGUI			guildPowerText;
	
	[Space][Header("Guild Member")]
	public GameObject				membersObj;
	public Button					leaveGuildBtn;

	[Header("Guild Management")][Space]
	public Toggle					membersToggle;
	public Toggle					manageToggle;
	public RectTransform			guildManagementContent;
	
	[Space][Header("Guild Leadership")]
	public Button					disbandGuildBtn;
	public Button					inviteMembersBtn;
	public Button					editMessageBtn;
	public TextMeshProUGUI			optionsTxt;
	public TextMeshProUGUI			optionsDescTxt;
	public Button					leftOptionArrow;
	public Button					rightOptionArrow;
	public Button					confirmEnrollBtn;
	/// <summary>
	/// Lowercase enrollment string sent by SetGuildEnrollment; SetGuildOptions rewrites it whenever
	/// _guildType is shown, so the two stay in step.
	/// </summary>
	public string					enrollmentState;
	
	[Space][Header("Guild MOTD")]
	public GameObject				editMessageObj;
	public Button					submitMessageBtn;
	public Button					closeMessageBtn;
	public TMP_InputField			motdField;
	public TextMeshProUGUI			messageTxt;
	
	[Space][Header("Guild Add Member")]
	public GameObject				addMemberObj;
	public TextMeshProUGUI			addMemberInfoText;
	public Button					addMemberConfirmBtn;
	public Button					closeMemberPopupBtn;
	public CanvasGroup				addMemberConfirmGroup;
	public TextMeshProUGUI			addMemberConfirmText;

	public TextMeshProUGUI			motdText;
	public TextMeshProUGUI			communityNameText;
	
	/// <summary>
	/// Stays OPEN until a details response supplies the real state.
	/// </summary>
	private GuildType				_guildType = GuildType.OPEN;
	/// <summary>
	/// Total power of the last loaded roster, reset to zero before each sum.
	/// </summary>
	private int						_aggregateMemberPower;
	private List<GuildMember>		_guildMembers = new List<GuildMember>();
	/// <summary>
	/// Holds the ordering used for every roster load.
	/// </summary>
	private GuildMemberComparer		_guildMemberComparer = new GuildMemberComparer();

	/// <summary>Guild enrollment modes</summary>
	public enum GuildType
	{
		/// <summary>
		/// The declaration order RESTRICTED, OPEN, CLOSED is the cycle order that GuildOptionsLeft
		/// and GuildOptionsRight step through, wrapping at both ends.
		/// </summary>
		RESTRICTED,
		OPEN,
		CLOSED
	}

	public void Show()
	{
		guildParentPanel.guildPanelTitleTxt.text = LanguageManager.Get("Guilds");
		
		membersObj.SetActive(true);
		
		// Both requests are asynchronous, so their handlers fill the roster and details after the
		// rest of this method has run.
		GetMembers();
		GetDetails();
		// Confirm stays disabled until an arrow changes the option, so an unchanged state cannot
		// be resent.
		confirmEnrollBtn.interactable = false;
		
		membersToggle.isOn = true;
		manageToggle.isOn = false;
		
		viewStateCanvas.SetVisible(true);
		
		addMemberConfirmGroup.SetVisible(false);
		addMemberObj.SetActive(false);
		editMessageObj.SetActive(false);
		guildManagementContent.gameObject.SetActive(false);
		
		UpdatePanelStatus();
	}
	
	/// <summary>Updates the button status based on rank</summary>
	public void UpdatePanelStatus()
	{
		// Only the leader gets the management toggle and message editing, and the leader gets no
		// leave button; the disband button sits in the management content.
		bool isLeader = Account.Instance.IsGuildLeader();
		
		manageToggle.gameObject.SetActive(isLeader);
		editMessageBtn.gameObject.SetActive(isLeader);
		leaveGuildBtn.gameObject.SetActive(!isLeader);
	}
	
	public void Hide()
	{
		viewStateCanvas.SetVisible(false);
	}
	
	/// <summary>Adds delegates to the various leader buttons</summary>
	void Start()
	{
		// Listeners are added once for the component's lifetime, while Show can run many times.
		disbandGuildBtn.onClick.AddListener(ConfirmDisbandGuild);
		inviteMembersBtn.onClick.AddListener(InviteMembers);
			
		leaveGuildBtn.onClick.AddListener(ConfirmLeaveGuild);
		
		editMessageBtn.onClick.AddListener(() => {
			editMessageObj.SetActive(true);
		});
		
		closeMessageBtn.onClick.AddListener(() => {
			editMessageObj.SetActive(false);
		});
		
		submitMessageBtn.onClick.AddListener(SubmitMessage);
		
		leftOptionArrow.onClick.AddListener(GuildOptionsLeft);
		rightOptionArrow.onClick.AddListener(GuildOptionsRight);
		confirmEnrollBtn.onClick.AddListener(SetGuildEnrollment);
		
		manageToggle.onValueChanged.AddListener(OnManagementOptionsToggle);
	}
	
	private void OnManagementOptionsToggle(bool isOn)
	{
		guildManagementContent.gameObject.SetActive(isOn);
	}
	
	/// <summary>Gets all guild members</summary>
	public void GetMembers()
	{
		// Old rows go back to the pool before the request, so the roster stays empty until the
		// response arrives and no stale row survives.
		SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.RecycleAllChildren(guildMemberRoot);
		// Requests the player's guild members with the arguments 0 and 50.
		GuildMessages.GetGuildMembersWithRank(Account.Instance.guildInfo.guildID, 0, 50, OnGuildMembersGetResponse, ErrorPanel.DoStandardErrorUnlockUI);
	}
	
	/// <summary>Handles the server response</summary>	
	private void OnGuildMembersGetResponse(NetMsg.Response response)
	{
		GetGuildMembersResponse deserializedResponse = new GetGuildMembersResponse();
		response.DeserializeInto(deserializedResponse);

		_aggregateMemberPower = 0;
		
		_guildMembers.Clear();
		_guildMembers.AddRange(deserializedResponse.guild.members);
		// Sorting happens before spawning, so the rows appear in the comparer's order.
		_guildMembers.Sort(_guildMemberComparer);
		
		for(int i = 0; i < _guildMembers.Count; i++)
		{
			GuildListMembersPrefab member = SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.SpawnOnParent<GuildListMembersPrefab>(guildMemberPrefab, guildMemberRoot);
			member.Set(_guildMembers[i]);
			// The parent is assigned after Set, and the row's kick handler calls GetMembers
			// through it to reload this roster.
			member.guildParentPanel = this;
			member.transform.Reset();
			
			_aggregateMemberPower += _guildMembers[i].power;
		}
		
		// Example: 12 members and a maximum of 30 give the localized Guild word followed by 12/30.
		// The count is taken from the response list.
		guildMembersCount.text = LanguageManager.Get("Guild") + " " + deserializedResponse.guild.members.Count + "/" + Account.Instance.guildInfo.GetMaxGuildSize();
		guildPowerText.text = _aggregateMemberPower.ToString();
	}
	
	/// <summary>Sets the guild enrollment state</summary>	
	private void SetGuildEnrollment()
	{
		// The lock is released in the success handler below.
		UIMgr.Instance.IsUILocked = true;
		
		GuildMessages.ChangeEnrollmentState(Account.Instance.GetGuildId(), enrollmentState, OnGuildEnrollmentChangeSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}
	
	/// <summary>Event handler for when the guild enrollment status changes</summary>	
	private void OnGuildEnrollmentChangeSuccess(NetMsg.Response response)
	{
		UIMgr.Instance.IsUILocked = false;
		// The button is disabled again so the same state is not resubmitted until an arrow is
		// pressed.
		confirmEnrollBtn.interactable = false;
	}

	/// <summary>Gets the guild details</summary>
	private void GetDetails()
	{
		long guildID = Account.Instance.GetGuildId();
		long squadID = Account.Instance.GetSquadId();
	
		// A positive squad ID selects the combined guild-and-squad request; otherwise only guild
		// details are fetched.
		if(squadID > 0)
		{
			GuildMessages.GetGuildAndSquadDetails(guildID, squadID, GetGuildAndSquadDetailsSuccess, ErrorPanel.DoStandardErrorUnlockUI);	//Get Guild MOTD
		}
		else
		{
			GuildMessages.GetGuildDetails(guildID, OnGetGuildDetailsSuccess, ErrorPanel.DoStandardErrorUnlockUI); //Get Guild MOTD	
		}	
	}
	
	/// <summary>Event handler for when the guild details are received from the server</summary>	
	private void GetGuildAndSquadDetailsSuccess(NetMsg.Response response)
	{
		GetGuildAndSquadResponse deserializedResponse = new GetGuildAndSquadResponse();
		response.DeserializeInto(deserializedResponse);
		
		if(deserializedResponse.guildInfo != null)
		{
			// Name and message change only when a message is present; the enrollment state is
			// applied either way.
			if(deserializedResponse.guildInfo.motd != null)
			{
				communityNameText.text = deserializedResponse.guildInfo.guildName;
				motdText.text = deserializedResponse.guildInfo.motd;
			}
			
			SetEnrollmentState(deserializedResponse.guildInfo.enrollmentState);
		}
	}

	/// <summary>Event handler for when the guild details are received from the server</summary>	
	private void OnGetGuildDetailsSuccess(NetMsg.Response response)
	{
		GetGuildDetailsResponse deserializedResponse = new GetGuildDetailsResponse();
		// The details are read from the response's guild object.
		response.DeserializeInto("guild", deserializedResponse);
		
		if(deserializedResponse.motd != null)
		{
			communityNameText.text = deserializedResponse.guildName;
			motdText.text = deserializedResponse.motd;
		}
		
		SetEnrollmentState(deserializedResponse.enrollmentState);
	}
	
	/// <summary>Sets the enrollment state</summary>
	private void SetEnrollmentState(string enrollment)
	{
		// Matching ignores case; any other value leaves _guildType unchanged, and SetGuildOptions
		// still refreshes the labels from it.
		switch(enrollment.ToLower())
		{
		case "restricted":
			_guildType = GuildType.RESTRICTED;
			break;
		case "open":
			_guildType = GuildType.OPEN;
			break;
		case "closed":
			_guildType = GuildType.CLOSED;
			break;
		}
		
		SetGuildOptions();
	}
	
	/// <summary>Show the leave guild confirmation popup</summary>	
	private void ConfirmLeaveGuild()
	{
		ConfirmationPopupPanel.Build().TTitle("GuildLeaveTitle").TMessage("GuildLeaveMsg").OnConfirm(LeaveGuild).Show();
	}
	
	/// <summary>Show the disband guild confirmation popup</summary>
	private void ConfirmDisbandGuild()
	{
		ConfirmationPopupPanel.Build().TTitle("GuildDisbandTitle").TMessage("GuildDisbandMsg").OnConfirm(DisbandGuild).Show();
	}
	
	/// <summary>Leaves the current guild</summary>
	private void LeaveGuild()
	{
		// Leaving sends the same kick request with the player's own dbid.
		GuildMessages.KickOrLeave(Account.Instance.guildInfo.guildID, Account.Instance.dbid, OnGuildMemberKickOrLeaveSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}
	
	/// <summary>Event handler for when your guild member status has been successfully removed</summary>	
	private void OnGuildMemberKickOrLeaveSuccess(NetMsg.Response response)
	{
		// Setting isOn fires the Join tab's value listener only if the value changes; the explicit
		// SetGuildState call switches the view even when the tab was already on.
		guildParentPanel.guildJoinTab.isOn = true;
		guildParentPanel.SetGuildState(GuildPanel.GuildState.JOIN);
		
		// The tab colours are set by hand so the Join tab looks selected.
		guildParentPanel.guildCreateTab.image.color = UIConfig.UIColor.PrimaryButton;
		guildParentPanel.guildJoinTab.image.color = UIConfig.UIColor.PrimaryButtonHighlighted;
	}
	
	/// <summary>Disbands the guild</summary>
	private void DisbandGuild()
	{
		GuildMessages.DisbandGuild(Account.Instance.guildInfo.guildID, OnGuildDisbandedSuccess, ErrorPanel.DoStandardErrorUnlockUI);
	}
	
	/// <summary>Event handler for when the guild is disbanded</summary>	
	private void OnGuildDisbandedSuccess(NetMsg.Response response)
	{
		guildParentPanel.guildJoinTab.isOn = true;
		guildParentPanel.SetGuildState(GuildPanel.GuildState.JOIN);
		
		guildParentPanel.guildCreateTab.image.color = UIConfig.UIColor.PrimaryButton;
		guildParentPanel.guildJoinTab.image.color = UIConfig.UIColor.PrimaryButtonHighlighted;
	}
	
	/// <summary>Adds a new member to your guild</summary>	
	private void AddMemberConfirm()
	{
		// Empty input sends nothing and shows no result.
		if(addMemberInfoText.text != String.Empty)
		{
			// Any text containing @ is treated as an email; anything else must parse as a numeric
			// game ID.
			if(addMemberInfoText.text.Contains("@"))	//Email
			{
				GuildMessages.InviteByEmail(Account.Instance.guildInfo.guildID, addMemberInfoText.text, OnGuildInviteSuccess, OnGuildInviteFailure);
			}
			
			else	//Game ID
			{
				try{
					// Int64.Parse throws on text such as abc or a number too large for a long, and
					// the catch shows the invalid-search message instead of sending a request.
					long id = Int64.Parse(addMemberInfoText.text);
					GuildMessages.InviteByDbid(Account.Instance.guildInfo.guildID, id, OnGuildInviteSuccess, OnGuildInviteFailure);
				}
				catch{
					addMemberConfirmText.text = LanguageManager.Get("GuildInvalidSearch");
					addMemberConfirmText.color = Color.red;
				}
			}

			// The result group is shown on both paths: a parse error appears at once, while a
			// server reply fills the text later through the success or failure handler.
			addMemberConfirmGroup.SetVisible(true);
		}
	}

	/// <summary>Event handler for when the invitation has been sent</summary>	
	private void OnGuildInviteSuccess(NetMsg.Response response)
	{
		addMemberConfirmText.text = LanguageManager.Get("GuildInviteSuccess");
		addMemberConfirmText.color = Color.green;
	}
	
	/// <summary>Event handler for when the invitation has failed</summary>	
	private void OnGuildInviteFailure(NetMsg.Response response)
	{
		GuildError error = new GuildError();
		// The error code comes from parsing the raw response body as JSON into GuildError.
		IDictionary<string, object> json = Json.Deserialize(response.rawRequest.text) as IDictionary<string, object>;
		JsonSerializable.Deserialize(error, json, JsonSerializable.ListMode.kMerge);
			
		// Code 210 shows GuildPlayerInGuild and 205 shows GuildPlayerNotEligible; any other code
		// shows GuildPlayerNotFound.
		if(error.code == 210)
		{
			addMemberConfirmText.text = LanguageManager.Get("GuildPlayerInGuild");
			addMemberConfirmText.color = Color.red;
		}
		else if(error.code == 205)
		{
			addMemberConfirmText.text = LanguageManager.Get("GuildPlayerNotEligible");
			addMemberConfirmText.color = Color.red;
		}
		else
		{
			addMemberConfirmText.text = LanguageManager.Get("GuildPlayerNotFound");
			addMemberConfirmText.color = Color.red;
		}
	}

	/// <summary>Shows the add member confirmation popup</summary>
	private void InviteMembers()
	{
		addMemberObj.SetActive(true);
		addMemberConfirmGroup.SetVisible(false);
		addMemberConfirmBtn.onClick.AddListener(AddMemberConfirm);
		
		closeMemberPopupBtn.onClick.AddListener(() => {
			addMemberObj.SetActive(false);
			// The close handler removes both buttons' listeners, including itself, so reopening
			// after a close starts with one listener on each button.
			closeMemberPopupBtn.onClick.RemoveAllListeners();
			addMemberConfirmBtn.onClick.RemoveAllListeners();
		});
	}

	/// <summary>Submits a new message of the day to the server</summary>
	private void SubmitMessage()
	{
		GuildMessages.SetMotd(Account.Instance.guildInfo.guildID, motdField.text, (NetMsg.Response response) => {
				// The shown message updates only after the server accepts it, using the field's
				// text at the time of the reply.
				motdText.text = motdField.text;
				editMessageObj.SetActive(false);
			}, ErrorPanel.DoStandardErrorUnlockUI);
	}
	
	/// <summary>Sets the enrollment option for the guild</summary>
	private void SetGuildOptions()
	{
		// Keeps enrollmentState and both labels matching _guildType.
		switch(_guildType)
		{
		case GuildType.RESTRICTED:
			enrollmentState = "restricted";
			optionsTxt.text = LanguageManager.Get("guildOptionsInfoRestricted");
			optionsDescTxt.text = LanguageManager.Get("guildOptionsDescRestricted");
			break;
			
		case GuildType.CLOSED:
			enrollmentState = "closed";
			optionsTxt.text = LanguageManager.Get("guildOptionsInfoClosed");
			optionsDescTxt.text = LanguageManager.Get("guildOptionsDescClosed");
			break;
			
		case GuildType.OPEN:
			enrollmentState = "open";
			optionsTxt.text = LanguageManager.Get("guildOptionsInfoOpen");
			optionsDescTxt.text = LanguageManager.Get("guildOptionsDescOpen");
			break;
		}
	}
	
	/// <summary>Moves the guild enrollment status left</summary>
	private void GuildOptionsLeft()
	{
		confirmEnrollBtn.interactable = true;
		
		// Example: OPEN (1) moves left to RESTRICTED (0), and RESTRICTED wraps to CLOSED (2).
		if(_guildType == GuildType.RESTRICTED)
		{
			_guildType = GuildType.CLOSED;
		}
		else
		{
			_guildType--;
		}
		
		SetGuildOptions();
	}
	
	/// <summary>Moves the guild enrollment status right</summary>	
	private void GuildOptionsRight()
	{
		confirmEnrollBtn.interactable = true;
		
		// Example: OPEN moves right to CLOSED, and CLOSED wraps to RESTRICTED.
		if(_guildType == GuildType.CLOSED)
		{
			_guildType = GuildType.RESTRICTED;
		}
		else
		{
			_guildType++;
		}
		
		SetGuildOptions();
	}

	/// <summary>
	/// Puts leaders first, then officers, then all other ranks; rank comparison ignores case.
	/// </summary>
	private class GuildMemberComparer : IComparer<GuildMember>
	{	
		public int Compare(GuildMember x, GuildMember y)
		{
			string rankX = x.rank.ToLower();
			string rankY = y.rank.ToLower();
			
			if (rankX == "leader" && rankY != "leader")					{ return -1; }
			if (rankY == "leader" && rankX != "leader")					{ return 1; }			
			if (rankX == "officer" && rankY != "officer")				{ return -1; }
			if (rankY == "officer" && rankX != "officer")				{ return 1; }
	
			// Example: members x with power 500 and y with 300 give 300.CompareTo(500) = -1, so x
			// sorts first. Two leaders or two officers also fall through to this power comparison.
			return y.power.CompareTo(x.power);
		}
	}
}
