/*
 * View for one StatEntry inside a VirtualList. It shows the icon, a "value / max" label and a fill
 * bar. Clicks report the entry currently shown to the nearest ISelectionHandler at or above the
 * parent object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StatDisplay : MonoBehaviour, VirtualList.IViewFor<StatEntry>
{
    public WebSprite icon;
    public Button button;
    public TextMeshProUGUI valueTxt;
    public Image fillArea;

    private StatEntry _entry;

    private void Start()
    {
        if(button != null)
        {
            // Searching from the parent skips any handler on this object itself and finds the
            // closest one among the ancestors.
            var parentTraitDisplay = transform.parent.GetComponentInParent<ISelectionHandler<StatEntry>>();
            if (parentTraitDisplay != null) 
            {
                // The lambda reads _entry when clicked, so a recycled view reports the entry it
                // currently shows.
                button.onClick.AddListener(() => parentTraitDisplay.HandleSelection(_entry));
            }
        }
    }

    public void Set(StatEntry entry)
    {
        // A value of 3 and a max of 10 produce the label "3 / 10".
        SetInternal(entry, string.Format("{0} / {1}", entry.value, entry.max));
    }

    public void SetInternal(StatEntry entry, string valueText)
    {
        _entry = entry;

        // When the entry has no icon, the previously shown icon stays.
        if (entry.StatIcon != null && icon != null)
        {
            icon.ImageRef = entry.StatIcon;
        }
        if (valueTxt != null)
        {
            valueTxt.text = valueText;
        }
        if (fillArea != null)
        {
            // Image.fillAmount clamps to the 0–1 range, so a value above max shows a full bar.
            fillArea.fillAmount = entry.value / entry.max;
        }
    }
}
