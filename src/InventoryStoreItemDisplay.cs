/*
 * Renders one store row for an item archetype and buys its direct purchase offer. Set shows the
 * item, prices it from the offer in the Ammo resource and wires the buy button. OnBuy locks the UI
 * until the purchase either succeeds, which unlocks it here, or fails, which goes to the standard
 * error handler.
 */
using TalreRia;
using ServerData.Commerce;
using ServerData.Items;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VirtualList;

public class InventoryStoreItemDisplay : MonoBehaviour, IViewFor<ItemArchetype>
{
    public CostItem Cost;
    public ItemDisplay ItemDisplay;
    public TMP_Text Name;
    public TMP_Text Description;
    public SimpleBuyButton BuyButton;
    public TextMeshProUGUI buttonText;
    private ItemArchetype Item;
    private TalreRia.Listing _listing;
    private TalreRia.Offer _offer;

    public void Set(ItemArchetype item)
    {
        Item = item;

        // Quantities below 2 leave the item's count label blank.
        ItemDisplay.MinQuantityToShow = 2;
        ItemDisplay.Set(item);

        _listing = Item.DirectPurchaseListing();
        // Only the listing's first offer is shown and bought, so Set expects at least one offer.
        _offer = _listing.offers[0];

        CommerceCost cost = new CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Ammo), _offer.price.amount);
        Cost.Set(cost, true);

        Name.text = Item.name;
        Description.text = Item.description;

        // The buy button gets the same single cost that the cost label shows.
        BuyButton.Set(new List<ICommerceCost>(){cost}, OnBuy);

        buttonText.text = _offer.buttonText;
    }

    void OnBuy()
    {
        UIMgr.Instance.IsUILocked = true;
        CommerceMessages.BuyOfferInGame(_listing.symbol, _offer.symbol, OnSuccessfulPurchase, ErrorPanel.DoStandardErrorUnlockUI);
    }

    void OnSuccessfulPurchase(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
    }
}
