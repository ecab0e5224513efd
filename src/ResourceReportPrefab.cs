/*
 * Shows a scavenging report. Set hides the story group, fills the location and a fixed node title,
 * clears the loot list, then adds one row per spoil and fills the party portraits. When there are
 * no spoils, an empty message is shown instead of rows. The party displays are positional: slot 0
 * holds the council member and the rest hold survivors in order.
 */
using UnityEngine;
using TMPro;
using VirtualList;

public class ResourceReportPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public TextMeshProUGUI      locationTxt;
    public TextMeshProUGUI      nodeNameTxt;

    // troops
    public SurvivorIconDisplay[] myPartyDisplays;

    // loot
    public GameObject           lootGroup;
    public GameObject           lootGroupEmptyMessage;
    public LootListItemPrefab   lootPrefab;
    public RectTransform        lootList;

    // story
    public GameObject           storyGroup;

    public void Set(Mailbox.MessageDetails details)
    {
        storyGroup.SetActive(false);

        var report = details.GetReport<ScavengeReport>();

        locationTxt.text = report.Location;
        lootList.ClearChildren();
        nodeNameTxt.text = "Abandoned Cache";

        SetSpoils(report);
        SetTroops(report);
    }

    private void SetSpoils(ScavengeReport report)
    {
        // The empty message is set in both directions so the result does not depend on the
        // previous state of the view.
        if (report.spoils != null && report.spoils.Length > 0)
        {
            lootGroupEmptyMessage.SetActive(false);
            for (int i = 0; i < report.spoils.Length; ++i)
            {
                ServerData.Reward spoil = report.spoils[i];

                var loot = Instantiate(lootPrefab);
                loot.transform.SetParent(lootList, false);
                loot.Set(spoil, true);
            }
        }
        else
            lootGroupEmptyMessage.SetActive(true);
    }

    private void SetTroops(ScavengeReport report)
    {
        // council
        if (report.council == null)
        {
            myPartyDisplays[0].gameObject.SetActive(false);
        }
        else
        {
            myPartyDisplays[0].gameObject.SetActive(true);
            SetTroop(myPartyDisplays[0], report.council);
        }

        // survivors
        for (int i = 1; i < myPartyDisplays.Length; ++i)
        {
            // Display i holds survivor i-1; for example, two survivors fill displays 1 and 2 and
            // the rest are hidden, and a null array hides all survivor displays.
            if (report.survivors != null && i <= report.survivors.Length)
            {
                myPartyDisplays[i].gameObject.SetActive(true);
                SetTroop(myPartyDisplays[i], report.survivors[i - 1]);
            }
            else
                myPartyDisplays[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the portrait and the XP text are set here; the XP line is skipped when the display has
    /// no text field linked.
    /// </summary>
    private void SetTroop(SurvivorIconDisplay icon, ScavengeReport.TroopData data)
    {
        icon.portrait.ImageRef = data.portrait;

        if (icon.woundedValue != null)
        {
            icon.woundedValue.text =
                LanguageManager.Get("XpGained", data.XpReward);
        }
    }
}
