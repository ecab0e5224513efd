/*
 * Lists inventory items as pooled InventoryItemDisplay objects under ItemRoot, each one clickable.
 * Showing the list recycles all existing children first, so it is rebuilt every time; UpdateItems
 * rebuilds only while the view is visible. Clicking a teleport whose Placement is set closes the
 * top layer and opens GotoPanel for it. Any other item opens a use confirmation that sends a
 * consume request and plays ConsumeSound.
 */
using ServerData.Items;
using System.Collections.Generic;
using UI.Inventory;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

namespace UI.Inventory
{
public class InventoryView : MonoBehaviour, IInventoryView
{
    public InventoryItemDisplay ItemPrefab;
    public Transform ItemRoot;

    IList<IInventoryItem> CurrentItems { get; set; }
    bool IsVisible { get { return gameObject.activeSelf; } }

    public AudioClip ConsumeSound;
    public AudioMixerGroup SoundGroup;

    public void UpdateItems(IList<IInventoryItem> items)
    {
        if(IsVisible)
        {
            ShowItems(items);
        }
    }

    public void ShowItems(IList<IInventoryItem> items)
	{
        DisablePool.instance.RecycleAllChildren(ItemRoot);

        CurrentItems = items;

		for(int i = 0; i < CurrentItems.Count; i ++)
		{
			IInventoryItem item = CurrentItems[i];

            InventoryItemDisplay itemObj = DisablePool.instance.SpawnOnParent<InventoryItemDisplay>(ItemPrefab, ItemRoot);
			itemObj.SetItem(item);

            // Pooled objects keep listeners from earlier use, so these are removed before this
            // item's listener is added.
            itemObj.Button.onClick.RemoveAllListeners();
			// item is declared inside the loop, so each closure captures its own item.
			itemObj.Button.onClick.AddListener(() => InspectInventory(item));
		}

		gameObject.SetActive(true);
	}

	public void Hide()
	{   
        DisablePool.instance.RecycleAllChildren(ItemRoot);
        gameObject.SetActive(false);
	}

    private void InspectInventory(IItem item)
	{
		switch(item.Type)
		{
			case ItemType.Teleport:

                Teleport teleport = item as Teleport;
				// A teleport without Placement falls through to the use popup like any other item.
				if(teleport != null && teleport.Placement)
				{
                    UIMgr.Instance.CloseTopLayer();

                    GotoPanel popup = UIMgr.Instance.FindPanel<GotoPanel>();
                    popup.EnterForTeleport(teleport);
					return;
				}
                break;

			default:
				break;
		}
       
        PopupUtility.ShowItemUsePopup(item, LanguageManager.Get("UseConsumablePopupConfirmLabel"), () => OnConfirm(item));
	}

	private void OnConfirm(IItem item)
	{
        UIMgr.Instance.CloseTopLayer();

        ConsumableMessages.UseConsumable(item.Symbol, null, ErrorPanel.DoStandardErrorUnlockUI);

        // The sound plays as soon as the request is sent, not when it succeeds.
        AudioSourceTransform.instance.PlayOnce(ConsumeSound, SoundGroup);
	}
}
}
