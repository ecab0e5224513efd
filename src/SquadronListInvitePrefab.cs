/*
 * Shows one guild member in the invite popup and sends that member a squad invitation when the
 * row's button is pressed. On success it closes the parent panel's invite popup and confirms with
 * a popup. On failure it reads an error code from the raw response body to pick the message shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SquadronListInvitePrefab : MonoBehaviour
{
    public TMPro.TextMeshProUGUI memberNameText;
    /// <summary>
    /// Set fills this in, and InvitePlayer reads it later.
    /// </summary>
    public long memberID;
    public AvatarDisplay memberImage;
    public Button inviteMemberButton;

    public SquadronViewPanel parentPanel;

    public void Set(TalreRia.Guilds.GuildMember member)
    {
        memberNameText.text = member.displayName;
        memberID = member.dbid;
        inviteMemberButton.gameObject.SetActive(true);
        inviteMemberButton.onClick.AddListener(InvitePlayer);
    }

    public void InvitePlayer()
    {
        // The invite targets the player's own squad id from GetSquadId. Without one (0 or less),
        // nothing happens.
        long fleetID = Account.Instance.GetSquadId();
        if (fleetID > 0)
        {
            UIMgr.Instance.IsUILocked = true;
            GuildMessages.InviteByDbid(fleetID, memberID, (NetMsg.Response response) =>
            {
                parentPanel.HideInviteMembers();
                UIMgr.Instance.IsUILocked = false;
                ConfirmationPopupPanel.Build()
                .TTitle("SquadInvitation")
                .TMessage("SquadPlayerInvited")
                .Show();
            }, (error) => {
                // The raw response text is parsed as JSON and merged into a GuildError to read its
                // code.
                TalreRia.Guilds.GuildError errors = new TalreRia.Guilds.GuildError();
                IDictionary<string, object> e = MiniJSON.Json.Deserialize(error.rawRequest.text) as IDictionary<string, object>;
                JsonSerializable.Deserialize(errors, e, JsonSerializable.ListMode.kMerge);
                // Any code other than 210 or 205 falls back to the player-not-found text.
                string _descriptionError = LanguageManager.Get("SquadPlayerNotFound");
                if (errors.code == 210)
                {
                    _descriptionError = LanguageManager.Get("SquadPlayerInSquad");
                }else if(errors.code == 205)
                {
                    _descriptionError = LanguageManager.Get("SquadPlayerNotEligible");
                }
                UIMgr.Instance.IsUILocked = false;
                ConfirmationPopupPanel.Build()
                .TTitle("SquadInvitation")
                .Message(_descriptionError)
                .Show();
            });
        }
    }
}
