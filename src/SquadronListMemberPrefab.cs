/*
 * Shows one squad member row with a name and a localized rank. For the squad leader it adds a
 * remove button on every row except leader rows. Pressing remove opens a confirmation popup built
 * from two localized templates. Confirming sends a kick request for the stored squad and member
 * ids and then asks the parent panel to rebuild its lists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadronListMemberPrefab : MonoBehaviour
{
    public TMPro.TextMeshProUGUI memberNameText;
    public TMPro.TextMeshProUGUI memberRankText;
    public long memberID;
    public long guildID;
    public AvatarDisplay memberImage;
    public Button memberRemoveButton;

    public SquadronViewPanel parentPanel;

    /// <summary>
    /// Holds the member's raw rank string, which decides both the rank label and whether the remove
    /// button appears.
    /// </summary>
    private string _memberRank;

    void OnConfirmKicked()
    {
        UIMgr.Instance.IsUILocked = true;
        // guildID here is the squad id copied from the account's squad info in Set, not the guild
        // id.
        GuildMessages.KickOrLeave(guildID, memberID, (NetMsg.Response response) =>
        {
            UIMgr.Instance.IsUILocked = false;
            if (parentPanel != null)
            {
                // On success the parent rebuilds the member list, so the removed row disappears.
                parentPanel.CheckSquadStatus();
            }
        }, ErrorPanel.DoStandardErrorUnlockUI);
    }

    public void RemoveMember()
    {
        // Both templates take the member's display name as {0}: one fills the popup message, the
        // other the title.
        string value = LanguageManager.instance.GetValue("SquadKickConfirm");
        string text = string.Format(value, memberNameText.text);
        value = LanguageManager.instance.GetValue("SquadKick");
        string text2 = string.Format(value, memberNameText.text);
        ConfirmationPopupPanel.Build().Title(text2).Message(text).OnConfirm(OnConfirmKicked).Show();
    }

    private void SetMemberRankText()
    {
        switch (_memberRank)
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

            // An unknown or missing rank is shown with the ordinary member title.
            default:
                memberRankText.text = LanguageManager.Get("GuildTitleMember");
                break;
        }
    }

    /// <summary>
    /// Only the squad leader gets a remove button, and never for a leader row.
    /// </summary>
    public void Set(TalreRia.Guilds.GuildMember member)
    {
        memberNameText.text = member.displayName;
        _memberRank = member.rank;

        SetMemberRankText();

        // The check uses the squad rank, matching the squad id that the kick goes to
        // set below.
        if (Account.Instance.squadInfo.rank == "LEADER" && _memberRank != "LEADER")
        {
            memberRemoveButton.gameObject.SetActive(true);
            memberRemoveButton.onClick.AddListener(RemoveMember);
        }
        else
        {
            memberRemoveButton.gameObject.SetActive(false);
        }
        // These ids are only read when a kick is confirmed, so setting them after the button is
        // wired is enough.
        guildID = Account.Instance.squadInfo.guildID;
        memberID = member.dbid;
    }
}
