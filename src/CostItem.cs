using TMPro;
using ServerData.Commerce;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One cost with icon and amount, refreshed on cost, resource and item changes.
/// </summary>
public class CostItem : MonoBehaviour {
    public WebSprite icon;
    public TextMeshProUGUI value;
    public UIButton btn;

    private ICommerceCost _cost;
    private bool _emphasizeDeficit;


    /// <summary>
    /// Each call adds handlers; calling again without Cleanup leaves the earlier ones in place.
    /// </summary>
    public virtual void Set(ICommerceCost cost, bool emphasizeDeficit = false) 
    {
        _cost = cost;
        _emphasizeDeficit = emphasizeDeficit;

        icon.ImageRef = cost.Icon;

        _cost.AmountChanged += OnAmountChanged;
        OnAmountChanged();

        //we have to listen for character changes as well since gold and other commodities could
        //be held by the player but not be represented in server side commodities
        Character.Instance.ResourcesChanged += OnAmountChanged;
        Character.Instance.ItemsChanged += OnAmountChanged;
    }

    public void Cleanup() {
        if (_cost != null) {
            _cost.AmountChanged -= OnAmountChanged;
            Character.Instance.ResourcesChanged -= OnAmountChanged;
            Character.Instance.ItemsChanged -= OnAmountChanged;
            _cost = null;
        }
    }

    void OnAmountChanged() {
        if (_cost != null && value != null) {
            value.text = _cost.ToString();

            if (_emphasizeDeficit) {
                // White when affordable, red when not, applied only when deficit emphasis is on.
                value.color = Character.Instance.CanAffordCost(_cost) ? Color.white : Color.red;
            }
        }
    }

    void OnDestroy() {
        Cleanup();
    }
}
