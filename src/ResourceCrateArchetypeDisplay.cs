/*
 * Shows one resource crate type in a virtual list row and drives a single button for it. Set picks
 * the button's role from the character's stock: use a held crate, buy one through its direct
 * purchase listing for an ammo cost, or hide the button. Both actions lock the UI, send a request
 * and, on success, unlock and call Set again, so the row redraws with the new quantity. Errors go
 * to the standard error handler that also unlocks the UI.
 */
using System;
using TMPro;
using ServerData.Commerce;
using ServerData.Items;
using UI.Utility;
using UnityEngine;
using UnityEngine.UI;

public class ResourceCrateArchetypeDisplay : MonoBehaviour, VirtualList.IViewFor<ResourceCrateArchetype> {
    public ItemDisplay Item;
    public TextMeshProUGUI ItemName;
    public BuyButton UseButton;

    private ResourceCrateArchetype crate;
    private TalreRia.Listing _listing;
    private TalreRia.Offer _offer;

    void Start() {
        // Zero lets the item display show crates the character does not hold.
        Item.MinQuantityToShow = 0;
    }
    public void Set(ResourceCrateArchetype crate)
    {
        this.crate = crate;
        Item.Set(crate);
        ItemName.text = crate.Name;

        // Holding at least one crate shows a Use button with no costs, so the cost row is hidden.
        if (Character.Instance.GetItemQuantity(crate) > 0)
        {
            UseButton.gameObject.SetActive(true);
            UseButton.Set(LanguageManager.Get("UseButton"),
                        associatedCosts: null,
                        emphasizeDeficit: false,
                        onClick: OnUse);
        }
        else {
            _listing = crate.DirectPurchaseListing();
            if (null != _listing)
            {
                // Only the first offer of the listing is used, so the listing is assumed to have
                // at least one offer.
                _offer = _listing.offers[0];
                // The offer's price amount is shown and charged as an ammo cost.
                var ammoCost = new CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Ammo), _offer.price.amount);
                UseButton.gameObject.SetActive(true);
                UseButton.Set(LanguageManager.Get("GetButton"),
                            new CommerceCost[] { ammoCost },
                            emphasizeDeficit: true,
                            onClick: OnGet);
            }
            else {
                UseButton.gameObject.SetActive(false);
            }
        }
    }

    private void OnGet() {
        UIMgr.Instance.IsUILocked = true;
        CommerceMessages.BuyOfferInGame(listing: _listing.symbol,
                                        offer: _offer.symbol,
                                        success: OnResponse,
                                        error: ErrorPanel.DoStandardErrorUnlockUI);
    }

    void OnUse() {
        UIMgr.Instance.IsUILocked = true;
        
        ConsumableMessages.GetUseConsumableBuilder(crate.Symbol, 1, OnResponse, ErrorPanel.DoStandardErrorUnlockUI).Send();
    }

    void OnResponse(NetMsg.Response response) {
        UIMgr.Instance.IsUILocked = false;
        // Calling Set again re-picks between Use, Get and hidden with the updated quantity.
        Set(crate);
    }
}
