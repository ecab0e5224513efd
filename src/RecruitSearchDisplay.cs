/*
 * Shows one recruit search tier and keeps it current while the tier changes. Set swaps the
 * listened tier, fills the fixed texts, points the buy button at the tier's search costs and then
 * draws the lock state and the changing parts. UpdateMutableUI runs again on each tier Changed
 * event and is handed to the cooldown timer. Reset drops the tier and clears the timer.
 */
using ServerData.Commerce;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RecruitSearchDisplay : MonoBehaviour {
    public TextMeshProUGUI searchTitleTxt;
    public TextMeshProUGUI searchDescTxt;
    public TextMeshProUGUI numSearchesTxt;
    public TextMeshProUGUI locInfoTxt;
    public TextMeshProUGUI timePerSearchTxt;
    public GameObject cooldownObj;
    public TextMeshProUGUI dailySearchesTxt;
    public TimerDisplay cooldownTimer;
    public Image lockedImg;
    public WebSprite bgImg;
    public Image borderImg;
    public Image disabledOverlayImg;
    public BuyButton searchBtn;

    private RecruitSearchTier _tier;

    public void Set(RecruitSearchTier tier, Action<RecruitSearchTier> onClick) {
        // Unsubscribes from any earlier tier first, so reused displays don't react to the previous
        // tier's changes.
        ClearTier();

        _tier = tier;
        _tier.Changed += UpdateMutableUI;

        searchTitleTxt.text = _tier.name;
        timePerSearchTxt.text = LanguageManager.Get("RecruitSearchTimeTxt", Timestamp.FormatHumanLong(tier.cooldown));

        // The closure captures this tier, so the callback reports the tier shown at the time of
        // Set; deficits are emphasised in the cost display.
        searchBtn.Set(tier.searchCosts, true, () => onClick(tier));

        Lock(_tier.IsLocked);
        UpdateMutableUI();
    }

    public void Reset() {
        ClearTier();
        cooldownTimer.Clear();
    }

    private void ClearTier() {
        if (null != _tier) {
            _tier.Changed -= UpdateMutableUI;
            _tier = null;
        }
    }

    /// <summary>
    /// Relies on _tier being set, since it is called only from Set, the tier's Changed event and
    /// the timer handed the callback here.
    /// </summary>
    private void UpdateMutableUI() {
        numSearchesTxt.text = LanguageManager.Get("RecruitSearchesRemaining", _tier.SearchesRemaining);
        searchBtn.interactable = _tier.IsAvailable;

        // The daily search limit is checked before cooldown, so a tier in both states shows the
        // day-reset wait.
        if (_tier.AtSearchLimit) {
            SetWaiting(_tier.dayResetAt, "RecruitAtSearchLimit");
        } else if (_tier.IsCoolingDown) {
            SetWaiting(_tier.cooldownAt, "RecruitCoolingDown");
        } else {
            cooldownObj.SetActive(false);
        }
    }

    private void SetWaiting(Timestamp next, string promptKey) {
        cooldownObj.SetActive(true);

        dailySearchesTxt.text = LanguageManager.Get(promptKey);
        cooldownTimer.Set(next, UpdateMutableUI);
    }

    /// <summary>
    /// Locked tiers get the disabled color and show the unlock level; unlocked tiers get fixed RGB
    /// colors and the recruit level text.
    /// </summary>
    public void Lock(bool isLocked) {
        disabledOverlayImg.gameObject.SetActive(isLocked);
        lockedImg.gameObject.SetActive(isLocked);

        if (isLocked) {
            var imageColor = UIConfig.UIColor.DisabledText;
            searchTitleTxt.color = imageColor;
            searchDescTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchDescTxt.text = LanguageManager.Get("RecruitTierUnlockAt", _tier.unlockLevel);
            borderImg.color = imageColor;
        }
        else
        {
            var imageColor = new UnityEngine.Color(214f / 255f, 156f / 255f, 77f / 255f, 1f);
            searchTitleTxt.color = imageColor;
            searchDescTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchTitleTxt.color = imageColor;
            searchDescTxt.text = BuildSurvivorLevelString();
            borderImg.color = new UnityEngine.Color(93f / 255f, 128f / 255f, 223f / 255f, 1f);
        }
    }

    /// <summary>
    /// When minimum and maximum match, for example both 5, a single-level string is used; for 3 and
    /// 7 the range key gets both values.
    /// </summary>
    private string BuildSurvivorLevelString() {
        if (_tier.minRecruitLevel == _tier.maxRecruitLevel) {
            return LanguageManager.Get("RecruitSurvivorLevel", _tier.minRecruitLevel);
        }

        return LanguageManager.Get("RecruitSurvivorLevelRange", _tier.minRecruitLevel, _tier.maxRecruitLevel);
    }
}
