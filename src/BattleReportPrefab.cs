/*
 * Renders one battle report message: a victory or defeat splash, two player panels side by side, a
 * morale marker, and any loot. Start writes the eight stat labels once, and SetStatsList writes
 * eight values in the same order, so the two lists line up row by row. Adding a stat needs a
 * change in both places. Set compares the report's first player id to Character.Instance.id. When
 * they differ, the two outcomes swap panels, and the morale marker follows the outcome placed in
 * thisPlayerOutcome.
 */
using System.Collections.Generic;
using Mailbox;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VirtualList;

public class BattleReportPrefab : MonoBehaviour, IViewFor<MessageDetails> {
    /// <summary>
    /// Serializable so that its fields are wired in the inspector. There is one instance for each
    /// side of the battle.
    /// </summary>
    [System.Serializable]
    public class PlayerOutcome {
        public SurvivorIconDisplay[] troopDisplays;

        public WebSprite avatar;

        public TextMeshProUGUI nameTxt;

        public TextMeshProUGUI locTxt;

        public Image moraleFill;

        public BattleReportStatList statsList;

        /// <summary>
        /// The avatar reference is built from the character's avatar value in the
        /// "avatar_atlas_{0}" pattern within the "ui_avatar_atlas_info" atlas. moralePercent is
        /// used directly as fillAmount, which Unity clamps to 0..1.
        /// </summary>
        public void Set(BattleReport.PlayerOutcome outcome) {
            avatar.ImageRef = new ImageRef(string.Format("avatar_atlas_{0}", outcome.player.character.avatar), "ui_avatar_atlas_info");
            nameTxt.text = outcome.player.character.displayName;
            locTxt.text = NodeUtil.CoordsToString(outcome.player.character.baseCoords);
            SetTroops(outcome);
            SetStatsList(outcome);
            moraleFill.fillAmount = outcome.moralePercent;
        }

        /// <summary>
        /// Slot 0 is reserved for the council; slots 1 and up take the survivors in order, so
        /// survivor i-1 goes to slot i. For example, with 4 slots and 2 survivors, slots 1 and 2
        /// are shown and slot 3 is hidden. Survivors beyond the available slots are not shown.
        /// </summary>
        private void SetTroops(BattleReport.PlayerOutcome outcome) {
            if (outcome.council == null) {
                troopDisplays[0].gameObject.SetActive(false);
            } else {
                troopDisplays[0].gameObject.SetActive(true);
                SetTroop(troopDisplays[0], outcome.council);
            }

            for (int i = 1; i < troopDisplays.Length; i++) {
                if (i <= outcome.survivors.Length) {
                    troopDisplays[i].gameObject.SetActive(true);
                    SetTroop(troopDisplays[i], outcome.survivors[i - 1]);
                } else {
                    troopDisplays[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Icons without a woundedValue text get only their portrait. num is lost health. With
        /// maxHealth 10 and health 4, num is 6, giving primary text and the wounded icon. With
        /// health 0, only the critical icon shows. With health 10, num is 0, giving secondary text
        /// and no icon.
        /// </summary>
        private void SetTroop(SurvivorIconDisplay icon, BattleReport.TroopResult data) {
            icon.portrait.ImageRef = data.portrait;
            if (icon.woundedValue != null) {
                int num = data.maxHealth - data.health;
                icon.woundedValue.text = data.health.ToString();
                icon.woundedValue.color = num == 0 
                    ? UIConfig.UIColor.SecondaryText 
                    : UIConfig.UIColor.PrimaryText;
                // A full-health troop hides both icons, so icons from an earlier Set do not remain.
                if (data.health == 0) {
                    icon.woundedIconDisplay.criticallyWoundedIcon.SetActive(true);
                    icon.woundedIconDisplay.woundedIcon.SetActive(false);
                } else {
                    icon.woundedIconDisplay.criticallyWoundedIcon.SetActive(false);
                    icon.woundedIconDisplay.woundedIcon.SetActive(num > 0);
                }
            }
        }

        /// <summary>
        /// Clearing first keeps repeated Set calls from stacking rows. The order of the values must
        /// match the label order written in Start.
        /// </summary>
        private void SetStatsList(BattleReport.PlayerOutcome outcome) {
            statsList.Clear();
            statsList.Append(outcome.newPower.ToString());
            statsList.Append(outcome.councilLeadership.ToString());
            statsList.Append(outcome.totalDamageDealt.ToString());
            // The health left is a whole percent, and the "p" format multiplies by 100, so 60 is
            // shown as 60 %.
            statsList.Append((outcome.percentRemainingHealth / 100f).ToString("p"));
            statsList.Append(outcome.combatStats.accuracy.ToString());
            statsList.Append(outcome.combatStats.avoidance.ToString());
            statsList.Append(outcome.combatStats.attack.ToString());
            statsList.Append(outcome.combatStats.defense.ToString());
        }
    }

    public Image splashImg;

    public Sprite victorySprite;

    public Sprite defeatSprite;

    public PlayerOutcome thisPlayerOutcome;

    public PlayerOutcome otherPlayerOutcome;

    public BattleReportStatList statLabelList;

    public RectTransform moraleCenterImage;

    public GameObject lootGrp;

    public LootListItemPrefab lootPrefab;

    public RectTransform lootList;

    public GameObject storyGrp;

    public TextMeshProUGUI locationNameTxt;

    public TextMeshProUGUI locationCoordsTxt;

    /// <summary>
    /// The labels are fixed, so they are localized and written once. The values come later, on each
    /// Set.
    /// </summary>
    private void Start() {
        statLabelList.Clear();
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeStatPower"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeStatTotalLeadership"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeStatTotalDamage"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomePercentRemainingHealth"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeTotalAccuracy"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeTotalAvoidance"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeTotalAttack"));
        statLabelList.Append(LanguageManager.Get("BattleReportPlayerOutcomeTotalDefense"));
    }

    /// <summary>
    /// If the outcome is neither Victory nor Defeat, the splash keeps whatever sprite it already
    /// had. The story group is hidden and the location name is blanked on every call.
    /// </summary>
    public void Set(MessageDetails details) {
        var report = details.GetReport<BattleReport>();
        if (report.outcome == BattleReport.Outcome.Victory) {
            splashImg.sprite = victorySprite;
        } else if (report.outcome == BattleReport.Outcome.Defeat) {
            splashImg.sprite = defeatSprite;
        }

        storyGrp.SetActive(false);
        locationNameTxt.text = string.Empty;
        locationCoordsTxt.text = report.Location;
        // The anchor x is the morale of the outcome shown in thisPlayerOutcome; the else branch
        // replaces it when the sides swap. A moralePercent of 0.3 places the marker 30% of the way
        // across its parent.
        var anchor = new Vector2(report.ThisPlayerOutcome.moralePercent, 0.5f);
        if (report.ThisPlayerOutcome.player.id == Character.Instance.id) {
            thisPlayerOutcome.Set(report.ThisPlayerOutcome);
            otherPlayerOutcome.Set(report.OtherPlayerOutcome);
        } else {
            anchor = new Vector2(report.OtherPlayerOutcome.moralePercent, 0.5f);
            thisPlayerOutcome.Set(report.OtherPlayerOutcome);
            otherPlayerOutcome.Set(report.ThisPlayerOutcome);
        }

        var centerImageTransform = moraleCenterImage;
        var vector = anchor;
        // Setting anchorMin and anchorMax to the same point pins the marker at that spot instead
        // of stretching it.
        moraleCenterImage.anchorMin = vector;
        centerImageTransform.anchorMax = vector;
        // With loot present, lootGrp is shown; otherwise it is hidden.
        if (report.resources != null && report.resources.Length > 0) {
            lootGrp.SetActive(true);
            SetLoot(report.resources);
        } else {
            lootGrp.SetActive(false);
        }
    }

    /// <summary>
    /// Old rows are removed first. Then one prefab instance is created per reward, in list order,
    /// and parented with its local layout kept.
    /// </summary>
    private void SetLoot(IList<ServerData.Reward> resources) {
        lootList.ClearChildren();
        for (int i = 0; i < resources.Count; i++) {
            var lootListItem = Instantiate(lootPrefab);
            lootListItem.transform.SetParent(lootList, false);
            lootListItem.Set(resources[i], true);
        }
    }
}
