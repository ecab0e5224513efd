/*
 * Renders a mission report in the message details view. Set reads the MissionReport from the
 * message and hides the story block, then sets the victory or defeat splash, the location and
 * level texts, the reward rows, the challenge stat rows and the party portraits. The party display
 * array is positional: slot 0 holds the council member and later slots show survivors in order.
 * Stat rows map one to one onto the report's required attempts.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VirtualList;

public class MissionReportPrefab : MonoBehaviour, VirtualList.IViewFor<Mailbox.MessageDetails>
{
    public Image                    splashImg;
    public Sprite                   victorySprite;
    public Sprite                   defeatSprite;

    public TextMeshProUGUI          locationTxt;
    public TextMeshProUGUI          locationNameTxt;
    public TextMeshProUGUI          subtitleTxt;

    public SurvivorIconDisplay[]    myPartyDisplays;
    public StatItem[]               challengeStats;

    public GameObject               storyObj;
    public TextMeshProUGUI          storyTxt;

    public LootListItemPrefab       lootPrefab;
    public RectTransform            lootList;

    public void Set(Mailbox.MessageDetails details)
    {
        var report = details.GetReport<MissionReport>();

        storyObj.SetActive(false);

        SetBackground(report);

        locationTxt.text      = report.Location;
        locationNameTxt.text  = report.node.name;
        subtitleTxt.text      = $"Mission Level {report.level}";

        SetReward(details);
        SetStats(report);
        SetTroops(report);
    }

    private void SetBackground(MissionReport report)
    {
        // When neither flag is set, the splash keeps whatever sprite it already had.
        if (report.WasSuccess)
            splashImg.sprite = victorySprite;
        else if (report.WasFailure)
            splashImg.sprite = defeatSprite;
    }

    private void SetReward(Mailbox.MessageDetails details)
    {
        // Destroys the previous rows but skips the loot template in case it is a child of the
        // list; rewards come from the message, not from the report.
        foreach (Transform child in lootList)
        {
            if (child != lootPrefab.transform)
                Destroy(child.gameObject);
        }

        if (details.rewards != null)
        {
            for (int i = 0; i < details.rewards.Length; ++i)
            {
                ServerData.Reward spoil = details.rewards[i];

                var loot = Instantiate(lootPrefab);
                loot.transform.SetParent(lootList, false);
                loot.Set(spoil, true);
            }
        }
    }

    private void SetStats(MissionReport report)
    {
        // Stat row i shows attempt i when the report has one, coloured and marked as failed by its
        // success flag, and spare rows are hidden; with 4 rows and 2 attempts, rows 2 and 3 are
        // hidden.
        for (int i = 0; i < challengeStats.Length; i++)
        {
            if (i < report.reqAttempts.Length)
            {
                challengeStats[i].gameObject.SetActive(true);
                challengeStats[i].SetStatIconNameWithTypeValue(
                    report.reqAttempts[i].stat,
                    report.reqAttempts[i].attempt);

                challengeStats[i].SetValueColor(report.reqAttempts[i].success
                    ? UIConfig.UIColor.StatPass
                    : UIConfig.UIColor.StatFail);

                challengeStats[i].SetFail(!report.reqAttempts[i].success);
            }
            else
                challengeStats[i].gameObject.SetActive(false);
        }
    }

    private void SetTroops(MissionReport report)
    {
        // Slot 0 is reserved for the council member and is hidden when there is none.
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
            // Display i shows survivor i-1, hence the <= comparison: with 3 survivors, displays 1
            // to 3 are filled and any later ones are hidden; a null survivor array hides them all.
            if (report.survivors != null && i <= report.survivors.Length)
            {
                myPartyDisplays[i].gameObject.SetActive(true);
                SetTroop(myPartyDisplays[i], report.survivors[i - 1]);
            }
            else
                myPartyDisplays[i].gameObject.SetActive(false);
        }
    }

    private void SetTroop(SurvivorIconDisplay icon, MissionReport.TroopData data)
    {
        icon.portrait.ImageRef = data.portrait;

        if (icon.woundedValue != null)
        {
            icon.woundedValue.text =
                LanguageManager.Get("XpGained", data.XpReward);
        }

        if (icon.woundedIconDisplay != null)
        {
            // Health 0 shows only the critical icon; otherwise the wounded icon appears only when
            // damage was taken.
            if (data.health == 0)
            {
                icon.woundedIconDisplay.woundedIcon.SetActive(false);
                icon.woundedIconDisplay.criticallyWoundedIcon.SetActive(true);
            }
            else
            {
                icon.woundedIconDisplay.woundedIcon.SetActive(data.damageTaken != 0);
                icon.woundedIconDisplay.criticallyWoundedIcon.SetActive(false);
            }
        }

        if (icon.damageTxt != null)
        {
            icon.damageTxt.gameObject.SetActive(data.damageTaken != 0);
            // The format puts a plus sign on positive values, a minus on negative values and gives
            // plain 0 for zero; for example 12 becomes "+12" and -5 becomes "-5", and the text is
            // hidden at 0 anyway.
            icon.damageTxt.text = data.damageTaken.ToString("+#;-#;0");
        }
    }
}
