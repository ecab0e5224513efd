/*
 * Fills one guild search result row from GuildDetails: the name with an optional upper-cased
 * abbreviation, the member count, and a join label that depends on the enrollment state.
 */
using TalreRia.Guilds;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GuildListBoxPrefab : MonoBehaviour {
    public Button guildJoinButton;
    public TextMeshProUGUI guildJoinText;

    public TextMeshProUGUI guildNameTxt;
    public TextMeshProUGUI guildMembersCountTxt;
    public TextMeshProUGUI guildFriendsCount;
    
    public void Set(GuildDetails guild) {
        if (guildNameTxt != null)
        {
            var displayContent = string.Empty;
            
            // Without an abbreviation only the name is shown; otherwise the localized
            // GuildAbbreviationName template combines both.
            if (string.IsNullOrEmpty(guild.guildAbbreviation))
            {
                displayContent = guild.guildName;
            }
            else
            {
                displayContent = LanguageManager.Get("GuildAbbreviationName", guild.guildAbbreviation.ToUpper(), guild.guildName);
            }
            guildNameTxt.text = displayContent;
        }

        if (guildMembersCountTxt != null)
        {
            guildMembersCountTxt.text = guild.size.ToString();
        }
        
        if (guildFriendsCount != null)
        {
            // The friends count is always shown as "0".
            guildFriendsCount.text = "0";
        }

        // RESTRICTED guilds get the apply label and any other state the join label; guildJoinText
        // must be assigned, because it is written without a null check.
        if (guild.enrollmentState == "RESTRICTED") {
            guildJoinText.text = LanguageManager.Get("GuildEnrollApply");
        }
        else {
            guildJoinText.text = LanguageManager.Get("GuildEnrollJoin");
        }
    }
}
