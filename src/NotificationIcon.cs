/*
 * Badge that shows a number, a "!" or a "+" marker, with visibility controlled through the
 * CanvasGroup alpha. SetCount caches the last value and skips redundant updates. The marker
 * methods reset that cache so the next real count always redraws.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class NotificationIcon : MonoBehaviour
{
    public TextMeshProUGUI countTxt;
    public GameObject upgradeIcon;

    private CanvasGroup canvasGroup;

    /// <summary>
    /// Starting from a value no normal count uses makes the first SetCount call always apply.
    /// </summary>
    private int _lastCount = -63;

    private void Awake()
    {
        if (ReferenceEquals(canvasGroup, null))
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }
    }

    public void SetCount(int count)
    {
        if (count == _lastCount)
            return;

        _lastCount = count;

        if (countTxt != null)
        {
            countTxt.text = count.ToString();
        }

        if (ReferenceEquals(canvasGroup, null))
            return;

        // Zero or negative counts hide the badge; for example, 0 gives alpha 0 and 3 gives alpha
        // 1.
        canvasGroup.alpha = (count > 0) ? 1 : 0;
    }

    public void SetShriek(bool value = true)
    {
        // ShowIcon's default of false hides the upgrade icon and zeroes alpha before the marker
        // text and alpha are set.
        ShowIcon();
        
        if (countTxt != null)
        {
            countTxt.text = value ? "!" : String.Empty;
        }

        if (ReferenceEquals(canvasGroup, null))
            return;

        canvasGroup.alpha = (value) ? 1 : 0;
        // Setting -1 here means a later SetCount with any other value redraws instead of being
        // skipped by the cache check.
        _lastCount = -1;
    }

    public void SetPlus(bool value = true)
    {
        ShowIcon();
        
        if (countTxt != null)
        {
            countTxt.text = value ? "+" : String.Empty;
        }

        if (ReferenceEquals(canvasGroup, null))
            return;

        canvasGroup.alpha = (value) ? 1 : 0;
        _lastCount = -1;
    }

    public void ShowIcon(bool showIcon = false)
    {
        if (upgradeIcon != null)
            upgradeIcon.SetActive(showIcon);
        
        if (canvasGroup != null)
            canvasGroup.alpha = showIcon ? 1 : 0;
    }
}
