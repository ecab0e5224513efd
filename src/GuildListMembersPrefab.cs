/*
 * Drives one row of the guild roster. Set fills the row from a GuildMember and shows management
 * buttons only when the local player's guild rank is LEADER. Which buttons appear depends on the
 * row member's rank. Promote and demote send a request, and on success update the stored rank and
 * redraw the buttons. Removal may first ask the server whether the member leads a squad, then runs
 * one or two confirmation popups before the kick, after which the parent GuildViewPanel reloads
 * the roster. The location button fades the map, closes the guild panel and moves the camera to
 * the member's base tile.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using TalreRia.Guilds;
using Core.Utility.GameEvents;

public class GuildListMembersPrefab : MonoBehaviour
{
	public GuildViewPanel	guildParentPanel;
	public TextMeshProUGUI	memberNameText;
	public TextMeshProUGUI	memberRankText;
	public TextMeshProUGUI	memberPowerText;
	/// <summary>
	/// memberID and guildID are written at the end of Set and read only when a kick, promote or
	/// demote request is sent.
	/// </summary>
	public long				memberID;
	public long				guildID;
	public WebSprite		memberImage;
	
	public Button			memberPromoteButton;
	public Button			memberDemoteButton;
	public Button			memberRemoveButton;
	public Button			gotoMemberLocation;
	
	public CanvasGroup		memberManagementView;
	
	/// <summary>
	/// Raw rank string from the server; it picks the rank label and which management buttons are
	/// shown.
	/// </summary>
	private string						_memberRank;
	private WorldTile					_memberWorldTile;
	
	public void Start()
	{
		if (gotoMemberLocation != null)
		{
			gotoMemberLocation.onClick.AddListener(OnGotoMemberLocationClicked);
		}
	}

	void OnConfirmKicked()
	{
		// The UI stays locked until the kick succeeds; guildParentPanel must already be assigned,
		// because the success handler reloads the roster through it.
		UIMgr.Instance.IsUILocked = true;
		GuildMessages.KickOrLeave(guildID, memberID,
			(NetMsg.Response response) =>
			{
				UIMgr.Instance.IsUILocked = false;
				guildParentPanel.GetMembers();
			}
			, ErrorPanel.DoStandardErrorUnlockUI
		);
	}
	
	public void ShowKickConfirm()
	{
		ConfirmationPopupPanel.Build().Title(LanguageManager.Get("GuildKick") + " " + memberNameText.text + LanguageManager.Get("QuestionMark"))
			.Message(LanguageManager.Get("GuildKickConfirm") + memberNameText.text + LanguageManager.Get("GuildKickConfirmContinue"))
				.OnConfirm(OnConfirmKicked).Show();
	}

	/// <summary>
	/// Confirming this popup opens the normal kick popup, so kicking a squad leader takes two
	/// confirmations.
	/// </summary>
	public void ShowKickSquadronConfirm()
	{
		ConfirmationPopupPanel.Build().Title(LanguageManager.Get("GuildKick") + " " + memberNameText.text + LanguageManager.Get("QuestionMark"))
			.TMessage("GuildKickSquadConfirm").OnConfirm(ShowKickConfirm).Show();
	}

	public void RemoveMember()
	{	

		// Without squadrons no squad lookup is made and the kick confirmation opens at once.
		if(Account.Instance.environment.squadronsEnabled)
		{
			UIMgr.Instance.IsUILocked = true;
		
			//Check whether the member leads a squad, so the squad warning can be shown before kicking
			GuildMessages.SquadLeader(memberID,
				(NetMsg.Response response) =>
				{
					UIMgr.Instance.IsUILocked = false;
					
					GuildLeaderResponse squadResponse = new GuildLeaderResponse();
					// The leader check is read from the response's squad field.
					response.DeserializeInto("squad", squadResponse);
					
					if(squadResponse.IsLeader())	{	ShowKickSquadronConfirm();	}
					else							{	ShowKickConfirm();			}
				}
				, ErrorPanel.DoStandardErrorUnlockUI
			);	
		}
		else	{	ShowKickConfirm();	}
	}
	
	/// <summary>
	/// Any rank other than LEADER or OFFICER, including an unknown one, shows the member title.
	/// </summary>
	private void SetMemberRankText()
	{
		switch(_memberRank)
		{
			case "LEADER":
				memberRankText.text = LanguageManager.Get("GuildTitleLeader");
				break;
				
			case "OFFICER":
				memberRankText.text = LanguageManager.Get("GuildTitleOfficer");
				break;
				
			case "MEMBER":
				memberRankText.text = LanguageManager.Get("GuildTitleMember");
				break;
				
			default:
				memberRankText.text = LanguageManager.Get("GuildTitleMember");
				break;
		}
	}
	
	public void PromoteMember()
	{
		GuildMessages.PromoteOfficer(guildID, memberID, 
			delegate(NetMsg.Response response) {
				// The rank is changed locally only after the server succeeds, and the buttons are
				// then rebuilt for the new rank.
				_memberRank = "OFFICER";
				SetMemberRankText();
				ShowManagementMode();
			}, null);
	}
	
	public void DemoteMember()
	{
		GuildMessages.DemoteOfficer(guildID, memberID, 
			delegate(NetMsg.Response response) {
				_memberRank = "MEMBER";
				SetMemberRankText();
				ShowManagementMode();
			}, null);
	}
	
	public void ShowManagementMode()
	{
		memberManagementView.gameObject.SetActive(true);		
		
		// Rows are set again and this method reruns after every promote or demote, so clearing
		// first keeps one handler per button.
		memberPromoteButton.onClick.RemoveAllListeners();			
		memberDemoteButton.onClick.RemoveAllListeners();			
		memberRemoveButton.onClick.RemoveAllListeners();			
			
		// A rank outside the three cases leaves the buttons' visibility as it was, with no
		// listeners attached.
		switch(_memberRank)
		{
		case "LEADER":
			memberPromoteButton.gameObject.SetActive(false);			
			memberDemoteButton.gameObject.SetActive(false);			
			memberRemoveButton.gameObject.SetActive(false);			
			break;
				
		case "OFFICER":
			memberPromoteButton.gameObject.SetActive(false);			
			memberDemoteButton.gameObject.SetActive(true);			
			memberRemoveButton.gameObject.SetActive(true);			
			
			memberDemoteButton.onClick.AddListener(DemoteMember);
			memberRemoveButton.onClick.AddListener(RemoveMember);
			break;
				
		case "MEMBER":
			memberPromoteButton.gameObject.SetActive(true);			
			memberDemoteButton.gameObject.SetActive(false);			
			memberRemoveButton.gameObject.SetActive(true);			
			
			memberPromoteButton.onClick.AddListener(PromoteMember);
			memberRemoveButton.onClick.AddListener(RemoveMember);
			break;
		}				
	}
	
	public void Set(GuildMember member)
	{
		memberImage.ImageRef = member.avatarImageRef;
		memberNameText.text = member.displayName;
		memberPowerText.text = member.power.ToString();
		_memberWorldTile = member.baseTile;
		_memberRank = member.rank;
		
		SetMemberRankText();

		// The check uses the local player's rank, not the rank of the row's member.
		if(Account.Instance.guildInfo.rank == "LEADER")
		{
			memberManagementView.gameObject.SetActive(true);
			
			ShowManagementMode();
		}
		else			{	memberManagementView.gameObject.SetActive(false);	}
		
		// Setting these after ShowManagementMode is harmless, because the button handlers read
		// them only when clicked.
		guildID = Account.Instance.guildInfo.guildID;
		memberID = member.dbid;
	}
	
	public void OnGotoMemberLocationClicked()
	{
		GameEventManager.Raise(GameViewEvent.MapFade);
		
		UIMgr.Instance.FindPanel<GuildPanel>().Close();
		
		// The camera moves to the tile saved by the last Set call.
		MapCamera.Instance.Goto(_memberWorldTile, null);
	}
	
}
