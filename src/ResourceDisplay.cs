/*
 * Shows one resource amount with its icon, either from a raw number with a resource type or from a
 * commerce cost. Raw numbers are shortened with k and m suffixes, and the icon and tint come from
 * ResourceConfig by type. Cleanup unsubscribes from character changes when a cost has been set and
 * runs on destroy.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ServerData.Map.Nodes;
using ServerData.Commerce;

public class ResourceDisplay : MonoBehaviour {
    public TextMeshProUGUI valueTxt;
    public WebSprite resourceIcon;
    public ResourceNode.ResourceType resourceType;

    ICommerceCost _cost;

    /// <summary>
    /// Start shows 0 and the icon for the serialized resource type until a Set call replaces them.
    /// </summary>
    protected virtual void Start() 
    {
        valueTxt.text = "0";
        SetResourceIcon();
    }

    /// <summary>
    /// Changes only the text; the icon stays for the current type.
    /// </summary>
    public void Set(int amount) 
    {
        valueTxt.text = AmountToString(amount);
    }
    
    public void Set(int amount, ResourceNode.ResourceType type) 
    {
        resourceType = type;
        valueTxt.text = AmountToString(amount);
        SetResourceIcon();
    }

    /// <summary>
    /// The cost supplies both icon and text, replacing any type-based icon.
    /// </summary>
    public void Set(ICommerceCost cost)
    {
        _cost = cost;
        resourceIcon.ImageRef = cost.Icon;
        valueTxt.text = cost.ToString();
    }

    void OnDestroy() {
        Cleanup();
    }

    public void Cleanup()
    {
        if (_cost != null)
        {
            Character.Instance.ResourcesChanged -= OnAmountChanged;
            Character.Instance.ItemsChanged -= OnAmountChanged;
            _cost = null;
        }
    }

    void OnAmountChanged()
    {
        valueTxt.text = _cost.ToString();
    }

    /// <summary>
    /// Values above a million use m and values above a thousand use k, each with one decimal:
    /// 2500000 gives "2.5m", 1500 gives "1.5k" and 1000 stays "1000".
    /// </summary>
    public string AmountToString(int value) 
    {
        if (value > 1000000) 
        {
            return string.Format("{0:0.0}m", value/1000000f);    
        }
        
        if (value > 1000) 
 		{
            return string.Format("{0:0.0}k", value/1000f);    
        }

        return value.ToString();
    }
    
    void SetResourceIcon() 
    {
        switch ( resourceType ) 
        {
            case ResourceNode.ResourceType.Food:
                resourceIcon.ImageRef = ResourceConfig.FOOD_ICON;
                resourceIcon.ImageCom.color = ResourceConfig.FOOD_COLOR;
                break;
            case ResourceNode.ResourceType.Fuel:
                resourceIcon.ImageRef = ResourceConfig.FUEL_ICON;
                resourceIcon.ImageCom.color = ResourceConfig.FUEL_COLOR;
                break;
            case ResourceNode.ResourceType.Salvage:
                resourceIcon.ImageRef = ResourceConfig.SALVAGE_ICON;
                resourceIcon.ImageCom.color = ResourceConfig.SALVAGE_COLOR;
                break;
            case ResourceNode.ResourceType.Lumber:
                resourceIcon.ImageRef = ResourceConfig.LUMBER_ICON;
                resourceIcon.ImageCom.color = ResourceConfig.LUMBER_COLOR;
                break;
            // Any type without a case here, including types outside the four listed, gets the
            // invalid icon and grey tint.
            default:
                resourceIcon.ImageRef = ResourceConfig.INVALID_ICON;
                resourceIcon.ImageCom.color = ResourceConfig.INVALID_COLOR;
                break;
        }
    }
}
