/*
 * Lists joinable guilds from a server search and lets the player join one. Show() sets the title,
 * wires the search button and runs a search. Each result row gets a join button that asks for
 * confirmation in a popup. The join request is then sent with the UI locked until the server
 * answers.
 */
using System.Collections.Generic;
using TalreRia.Guilds;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GuildJoinPanel : MonoBehaviour {
    public GuildPanel guildParentPanel;
    public CanvasGroup joinStateCanvas;
    public CanvasGroup guildSearchEmptyGroup;

    public RectTransform guildListRoot;
    public GuildListBoxPrefab guildListPrefab;
    public Button searchButton;
    public TextMeshProUGUI searchResultTxt;

    private void OnConfirmJoined(long guildID) {
        UIMgr.Instance.IsUILocked = true;
        GuildMessages.JoinGuild(guildID, response => {
            guildParentPanel.SetGuildState(GuildPanel.GuildState.VIEW);
            UIMgr.Instance.IsUILocked = false;
        }, error => {
            var guildError = new GuildError();
            // The failure body is deserialized into a GuildError; code 206 means the join became a
            // request, so a popup says it was submitted instead of switching to the guild view.
            var parsed = Json.Deserialize(error.rawRequest.text) as IDictionary<string, object>;
            JsonSerializable.Deserialize(guildError, parsed, JsonSerializable.ListMode.kMerge);
            if (guildError.code == 206) {
                ConfirmationPopupPanel.Build().TTitle("GuildRequest").TMessage("GuildRequestSubmitted").ConfirmText(LanguageManager.Get("ConfirmBtn")).Show();
            } else if (guildError.code == 220) {
                //Already in a guild.  Don't need to do anything here as the error goes to the standard error popup handler
            }

            // The lock is released on every failure, whatever the code.
            UIMgr.Instance.IsUILocked = false;
        });
    }

    private void ListGuilds(string guildSearchTerm = "") {
        guildListRoot.ClearChildren();
        // Old rows are cleared first, then the first 40 results from offset 0 are fetched, limited
        // to OPEN and RESTRICTED guilds.
        GuildMessages.SearchGuild(0, 40, guildSearchTerm, "OPEN,RESTRICTED", response => {
            var searchResponse = new SearchGuildResponse();
            response.DeserializeInto(searchResponse);
            if (searchResponse.guilds.Count == 0)
            {
                guildSearchEmptyGroup.SetVisible(true);
            }
            else
            {
                guildSearchEmptyGroup.SetVisible(false);

                for (int i = 0; i < searchResponse.guilds.Count; i++)
                {
                    var guildDetail = searchResponse.guilds[i];
                    // Guilds whose size equals their maximum are skipped, so full guilds get no
                    // row.
                    if (guildDetail.size != guildDetail.maxSize)
                    {
                        var guildListInstance = Instantiate(guildListPrefab);
                        guildListInstance.Set(guildDetail);
                        guildListInstance.transform.SetParent(guildListRoot);
                        guildListInstance.transform.Reset();
                        // guildDetail is declared inside the loop, so each button's closure keeps
                        // its own guild rather than the last one.
                        guildListInstance.guildJoinButton.onClick.AddListener(() => {
                            JoinGuild(guildDetail.guildName, guildDetail.guildID);
                        });
                    }
                }
            }
        }, ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void JoinGuild(string guildName, long guildID) {
        // The localized template is formatted with the guild name as its first argument.
        var content = LanguageManager.instance.GetValue("GuildJoinMsg");
        var guildMessage = string.Format(content, guildName);
        ConfirmationPopupPanel.Build().TTitle("guildJoinTab").Message(guildMessage).OnConfirm(() => {
            OnConfirmJoined(guildID);
        }).Show();
    }

    public void Show(string searchTerm = "") {
        if (Account.Instance.environment.squadronsEnabled)
        {
            guildParentPanel.guildPanelTitleTxt.text = LanguageManager.Get("GuildsAndSquadrons");
        }
        else
        {
            guildParentPanel.guildPanelTitleTxt.text = LanguageManager.Get("Guilds");
        }
        joinStateCanvas.SetVisible(true);
        // Clearing first keeps repeated Show() calls from stacking search handlers.
        searchButton.onClick.RemoveAllListeners();
        searchButton.onClick.AddListener(() => {
            ListGuilds(searchResultTxt.text);
        });

        // A given term is copied into the search field so later searches reuse it; an empty term
        // leaves the field as it was.
        if (searchTerm != string.Empty) {
            searchResultTxt.text = searchTerm;
        }

        ListGuilds(searchTerm);
    }

    public void Hide() {
        joinStateCanvas.SetVisible(false);
        searchButton.onClick.RemoveAllListeners();
    }
}
