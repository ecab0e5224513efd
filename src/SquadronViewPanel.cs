/*
 * Shows the player's squadron state inside a guild. When the player is not in a squadron, it lists
 * the guild's squadrons with join buttons. When the player is in one, it lists its members with
 * the leader first. CheckSquadStatus is the main refresh, and the create panel, member rows and
 * the panel's own leave and join handlers call it after server changes. Leaving, disbanding and
 * joining each go through a confirmation popup, lock the UI while the request runs, and refresh
 * the relevant views on success. An invite popup lists guild members who can be invited to the
 * squad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SquadronViewPanel : MonoBehaviour
{
    [HideInInspector]
    public bool squadronLeader;

    public GuildViewPanel fleetViewPanel;

    public SquadronListBoxPrefab squadronListPrefab;
    public SquadronListMemberPrefab squadronListMemberPrefab;
    public SquadronListInvitePrefab squadronListInvitePrefab;
	public RectTransform squadronListRoot;
	public RectTransform squadronListMemberRoot;
	public TMPro.TextMeshProUGUI squadMembersCount;

    public CanvasGroup squadList;
    public CanvasGroup squadMemberList;
    public GameObject listInSquadInfo;
    public GameObject listNoSquadInfo;
	public Button leaveSquadBtn;
    public TMPro.TextMeshProUGUI squadName;

    public CanvasGroup inviteMemberPopup;
    public Button inviteMembersBtn;
    public Button closeInviteMembersBtn;
    public RectTransform squadronListInviteRoot;
    public TMPro.TextMeshProUGUI noEligibleMembers;

	void Start()
    {
		inviteMembersBtn.onClick.AddListener(ShowInviteMembers);
        closeInviteMembersBtn.onClick.AddListener(HideInviteMembers);
    }

	public void ShowInviteMembers()
    {
		ListFleetMembers();
    }

    public void HideInviteMembers()
    {
        inviteMemberPopup.gameObject.SetActive(false);
    }

	public void ViewSquadList()
    {
        ListSquadrons();
    }

    /// <summary>
    /// Chooses between the squad list and the member list based on whether the account is in a
    /// squadron. Only non-leaders get the leave button. Which list is rebuilt follows the same
    /// test.
    /// </summary>
    public void CheckSquadStatus()
    {
        bool squadStatus = Account.Instance.InSquadron();
        bool isSquadLeader = Account.Instance.IsSquadLeader();
        // The squad list object is activated before its visibility is set, so the canvas group can
        // take effect even if the object was inactive.
        squadList.gameObject.SetActive(true);
        squadList.SetVisible(!squadStatus);
        squadMemberList.SetVisible(squadStatus);
        listInSquadInfo.SetActive(squadStatus);
        listNoSquadInfo.SetActive(!squadStatus);
        leaveSquadBtn.gameObject.SetActive(!isSquadLeader);
        if (!squadStatus)
        {
            squadName.text = string.Empty;
            ListSquadrons();
        }
        else
        {
            squadName.text = Account.Instance.squadInfo.guildName;
            ListSquadMembers();
        }
    }

    public void ResetMemberCount()
    {
        squadMembersCount.text = LanguageManager.Get("Squadrons");
    }

    public void ConfirmLeaveSquad()
    {
		ConfirmationPopupPanel.Build()
		.TTitle("SquadLeave")
        .TMessage("SquadLeaveMsg")
		.OnConfirm(OnConfirmLeaveSquad)
		.Show();
    }

    public void OnConfirmLeaveSquad()
    {
		long squadID = Account.Instance.GetSquadId();
		if (squadID > 0)
		{
			UIMgr.Instance.IsUILocked = true;
			// Leaving reuses the kick request with the player's own dbid.
			GuildMessages.KickOrLeave(squadID, Account.Instance.dbid, (NetMsg.Response response) => {
                ResetMemberCount();
                CheckSquadStatus();
                UIMgr.Instance.IsUILocked = false;
            }, ErrorPanel.DoStandardErrorUnlockUI);
		}
    }

	public void ConfirmDisbandSquad()
	{
		ConfirmationPopupPanel.Build()
		.TTitle("SquadDisbandConfirm")
		.TMessage("SquadDisbandConfirmMsg")
		.OnConfirm(OnConfirmDisbandSquad)
		.Show();
    }

	public void OnConfirmDisbandSquad()
	{
        long squadID = Account.Instance.GetSquadId();
        if (squadID > 0)
        {
            UIMgr.Instance.IsUILocked = true;
            GuildMessages.DisbandGuild(squadID, (NetMsg.Response response) => {
                ResetMemberCount();
                // After disbanding, control passes back to the guild view instead of refreshing
                // this panel.
                fleetViewPanel.Show();
                UIMgr.Instance.IsUILocked = false;
            }, ErrorPanel.DoStandardErrorUnlockUI);
        }
    }

    public void ConfirmJoinSquadron(string squadName, long squadID)
    {
        string value = LanguageManager.instance.GetValue("SquadJoinConfirmMsg");
        // The squad name fills the {0} placeholder of the localized confirmation text.
        string msg = string.Format(value, squadName);
		ConfirmationPopupPanel.Build()
		.TTitle("SquadJoinConfirm")
		.Message(msg)
		.OnConfirm(() =>
		{
			OnConfirmJoined(squadID);
	    }).Show();
    }

    private void OnConfirmJoined(long squadID)
    {
		// Joining needs both the target squad id and the player's guild id. Without a guild id,
		// nothing is sent.
		long fleetID = Account.Instance.GetGuildId();
		if (fleetID > 0)
		{
			UIMgr.Instance.IsUILocked = true;
			GuildMessages.JoinSquad(squadID, fleetID, (NetMsg.Response response) =>
			{
				UIMgr.Instance.IsUILocked = false;
                CheckSquadStatus();
                fleetViewPanel.UpdatePanelStatus();
			}, (error) => {
                TalreRia.Guilds.GuildError errors = new TalreRia.Guilds.GuildError();
                IDictionary<string, object> e = MiniJSON.Json.Deserialize(error.rawRequest.text) as IDictionary<string, object>;
                JsonSerializable.Deserialize(errors, e, JsonSerializable.ListMode.kMerge);
                // Error code 206 shows an application-submitted popup. Every other error only
                // unlocks the UI, with no message.
                if(errors.code == 206)
                {
					ConfirmationPopupPanel.Build()
					.TTitle("SquadRequestSubmitted")
					.TMessage("SquadApplication")
					.ConfirmText(LanguageManager.Get("Understood"))
					.Show();
                }
                UIMgr.Instance.IsUILocked = false;
            });
        }
    }

    private void ListSquadrons()
    {
        // Old rows are cleared at once, so the list stays empty until the reply arrives. Unlike
        // the member list, this request does not lock the UI.
        squadronListRoot.ClearChildren();
		long fleetID = Account.Instance.GetGuildId();
		if (fleetID > 0)
		{
			GuildMessages.GetSquads(fleetID, 0, 50, (NetMsg.Response response) => {
				TalreRia.Guilds.SearchSquadResponse result = new TalreRia.Guilds.SearchSquadResponse();
				response.DeserializeInto(result);
				
                if(result.squads != null)
                {
					for (int i = 0; i < result.squads.Count; i++)
					{
						TalreRia.Guilds.GuildDetails squad = result.squads[i];
						SquadronListBoxPrefab squadProfile = Instantiate(squadronListPrefab);
						squadProfile.Set(squad);
						squadProfile.transform.SetParent(squadronListRoot);
						squadProfile.transform.Reset();

						// A player already in a squadron sees no join buttons at all. Otherwise
						// only OPEN and RESTRICTED squads get a listener.
						if (Account.Instance.InSquadron())
						{
							squadProfile.squadJoinButton.gameObject.SetActive(false);
						}else if (squad.enrollmentState == "OPEN" || squad.enrollmentState == "RESTRICTED")
						{
							squadProfile.squadJoinButton.onClick.AddListener(() =>
							{
								// The lambda captures the loop-local squad, so each button joins
								// its own squad rather than the last one in the list.
								ConfirmJoinSquadron(squad.guildName, squad.guildID);
							});
						}
					}
				}
                squadList.gameObject.SetActive(true);
                squadList.SetVisible(true);
                squadMemberList.SetVisible(false);
			}, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}

    private void ListSquadMembers()
    {
        squadronListMemberRoot.ClearChildren();
        long squadID = Account.Instance.GetSquadId();
        if (squadID > 0)
        {
            UIMgr.Instance.IsUILocked = true;
            GuildMessages.GetGuildMembersWithRank(squadID, 0, 50, (NetMsg.Response response) => {
                TalreRia.Guilds.GetGuildMembersResponse result = new TalreRia.Guilds.GetGuildMembersResponse();
                response.DeserializeInto(result);
                // Two passes put leader rows first, then everyone else in server order. For
                // members [A member, B leader, C officer], the rows come out B, A, C.
                for (int i = 0; i < result.guild.members.Count; i++)
                {
                    if (result.guild.members[i].rank == "LEADER")
                    {
                        SquadronListMemberPrefab member = Instantiate(squadronListMemberPrefab);
                        // The parent is set before Set, so the row's kick callback can refresh
                        // this panel.
                        member.parentPanel = this;
                        member.Set(result.guild.members[i]);
                        member.transform.SetParent(squadronListMemberRoot);
                        member.transform.Reset();
                    }
                }
                
                for (int i = 0; i < result.guild.members.Count; i++)
                {
                    if (result.guild.members[i].rank != "LEADER")
                    {
                        SquadronListMemberPrefab member = Instantiate(squadronListMemberPrefab);
                        member.parentPanel = this;
                        member.Set(result.guild.members[i]);
                        member.transform.SetParent(squadronListMemberRoot);
                        member.transform.Reset();
                    }
                }

                // The count comes from the number of members in the response.
                squadMembersCount.text = LanguageManager.Get("Squadron") + " " + result.guild.members.Count + "/" + "X";
                UIMgr.Instance.IsUILocked = false;
            }, ErrorPanel.DoStandardErrorUnlockUI);
        }
    }

	private void ListFleetMembers()
	{
        squadronListInviteRoot.ClearChildren();
        // The popup opens before the request, so it shows empty until the reply fills it.
        inviteMemberPopup.gameObject.SetActive(true);
		long fleetID = Account.Instance.GetGuildId();
        if(fleetID > 0)
        {
            UIMgr.Instance.IsUILocked = true;
			GuildMessages.GetSquadEligibleMembers(fleetID, 0, 50, (NetMsg.Response response) => {
				TalreRia.Guilds.GetGuildMembersResponse result = new TalreRia.Guilds.GetGuildMembersResponse();
				response.DeserializeInto(result);
                // A missing guild, a missing list or an empty list all show the
                // no-eligible-members text instead of rows.
                if(result.guild != null && result.guild.members != null && result.guild.members.Count > 0)
                {
					noEligibleMembers.gameObject.SetActive(false);
					for (int i = 0; i < result.guild.members.Count; i++)
					{
						SquadronListInvitePrefab member = Instantiate(squadronListInvitePrefab);
						member.parentPanel = this;
						member.Set(result.guild.members[i]);
						member.transform.SetParent(squadronListInviteRoot);
						member.transform.Reset();
					}
				}else
                {
					noEligibleMembers.text = LanguageManager.Get("SquadNoEligibleMembers");
					noEligibleMembers.gameObject.SetActive(true);
				}
				UIMgr.Instance.IsUILocked = false;
			}, ErrorPanel.DoStandardErrorUnlockUI);
		}
	}
}
