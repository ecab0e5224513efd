/*
 * Shows a scouting report. When the report is present, Set writes the location with the message's
 * local creation time and the scouted avatar. When IsAttacker is true it also shows the name,
 * level, power, four troop counts and council member; otherwise that whole group is hidden.
 * Resources are listed as loot rows under a header that hides when there are none. A null report
 * leaves the view as it was.
 */
using UnityEngine;
using TMPro;
using VirtualList;

public class ScoutingReportPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public TextMeshProUGUI  locationTxt;
    public LootListItemPrefab lootPrefab;
    public RectTransform    lootList;

    public WebSprite        playerAvatar;
    public GameObject       resourcesHeader;
    public GameObject       scoutElseGroup;
    public SurvivorIconDisplay councilIcon;

    public TextMeshProUGUI  charaNameTxt;
    public TextMeshProUGUI  charaLvlTxt;
    public TextMeshProUGUI  charaPwrTxt;

    public TextMeshProUGUI  countAssaultTxt;
    public TextMeshProUGUI  countGuardTxt;
    public TextMeshProUGUI  countScavengerTxt;
    public TextMeshProUGUI  countSniperTxt;

    public void Set(Mailbox.MessageDetails details)
    {
        var report = details.GetReport<ScoutReport>();

        if (report != null)
        {
            locationTxt.text =
                $"{report.Location} {details.CreatedLocalTime:yyyy-MM-dd HH:mm}";

            playerAvatar.ImageRef =
                ServerData.AvatarUtility.ImageRef(report.scoutedCharacterAvatar);

            if (report.IsAttacker)
            {
                scoutElseGroup.SetActive(true);

                // A null name hides the name text instead of writing an empty string.
                if (report.name != null)
                    charaNameTxt.text = $"{report.name}";
                else
                    charaNameTxt.gameObject.SetActive(false);

                charaLvlTxt.text = LanguageManager.Get("NodeDetailsLevel", report.scoutedCharacterLevel);
                charaPwrTxt.text = $"{report.power}";

                countAssaultTxt.text  = $"{report.assaultCount}";
                countGuardTxt.text    = $"{report.guardCount}";
                countScavengerTxt.text= $"{report.scavengerCount}";
                countSniperTxt.text   = $"{report.sniperCount}";

                // A councilId of 0 or less skips the lookup and leaves the council icon as it was.
                if (report.councilId > 0)
                {
                    SurvivorBase camp = Character.Instance.FindCouncilMember(report.councilId);
                    councilIcon.Set(camp);
                }
            }
            else
            {
                scoutElseGroup.SetActive(false);
            }

            // Rows are cleared before the resources check, so a report without resources shows an
            // empty list under a hidden header.
            lootList.ClearChildren();

            if (report.resources != null)
            {
                resourcesHeader.SetActive(true);
                foreach (ServerData.Reward spoil in report.resources)
                {
                    var loot = Instantiate(lootPrefab);
                    loot.transform.SetParent(lootList, false);
                    loot.Set(spoil, false);
                }
            }
            else
            {
                resourcesHeader.SetActive(false);
            }
        }
    }
}
