/*
 * Fills one row of the squadron list from a squad's details: the upper-cased name, the member
 * count and a join button. The button's label and visibility depend on the squad's enrollment
 * state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SquadronListBoxPrefab : MonoBehaviour
{
    public Button squadJoinButton;
    public TMPro.TextMeshProUGUI squadJoinText;
    public TMPro.TextMeshProUGUI squadNameTxt;
    public TMPro.TextMeshProUGUI squadMembersCountTxt;

    public void Set(TalreRia.Guilds.GuildDetails squad)
    {
        if (squadNameTxt != null)
        {
            squadNameTxt.text = squad.guildName.ToUpper();
        }
        if (squadMembersCountTxt != null)
        {
            squadMembersCountTxt.text = squad.size.ToString();
        }

        // "RESTRICTED" shows an apply label, "CLOSED" hides the button, and any other state,
        // including "OPEN", shows a join label.
        if(squad.enrollmentState == "RESTRICTED")
        {
            squadJoinText.text = LanguageManager.Get("SquadApply");
        }else if(squad.enrollmentState == "CLOSED")
        {
            squadJoinButton.gameObject.SetActive(false);
        }
        else
        {
            squadJoinText.text = LanguageManager.Get("SquadJoin");
        }
    }
}
