/*
 * Shows one speedup item for a timer and sets up a single button for it. If the character owns the
 * item, the button uses it on the timer; if not, the button buys the item's direct-purchase
 * listing; with neither, the button is hidden. Both actions lock the UI and share OnResponse,
 * which unlocks the UI and calls Set again with the stored timer and speedup so the button
 * reflects the new quantity. On error, the standard error handler unlocks the UI instead.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using TMPro;

using TalreRia;

using ServerData.Items;
using ServerData.Commerce;

public class TimerSpeedupArchetypeDisplay : MonoBehaviour
{
    public ItemDisplay Item;
    public TextMeshProUGUI ItemName;
    public BuyButton UseButton;

    private AlvaTra.Timer timer;
    private TimerSpeedupArchetype speedup;

    private Listing _listing;
    private Offer _offer;

	void Start ()
    {
		Item.MinQuantityToShow = 0;
	}

    public void Set(AlvaTra.Timer timer, TimerSpeedupArchetype speedup)
    {
        this.timer = timer;
        this.speedup = speedup;

        Item.Set(speedup);
        ItemName.text = speedup.Name;

        if ( Character.Instance.GetItemQuantity( speedup ) > 0 )
        {
            UseButton.gameObject.SetActive(true);
            UseButton.Set(LanguageManager.Get("SpeedUpPanelUse"), null, false, new UnityEngine.Events.UnityAction(OnUse), null);
        }
        else
        {
            _listing = speedup.DirectPurchaseListing( );

            if (_listing != null)
            {
                // Only the first offer of the listing is shown and bought, and its price amount is
                // displayed as an Ammo resource cost.
                _offer = _listing.offers[0];
                CommerceCost cost = new CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Ammo), _offer.price.amount);

                UseButton.gameObject.SetActive(true);
                UseButton.Set(LanguageManager.Get("SpeedUpPanelGet"), new CommerceCost[] { cost }, true, new UnityEngine.Events.UnityAction(OnGet), null);
            }
            else
                UseButton.gameObject.SetActive(false);
        }
    }

    void OnGet()
    {
        UIMgr.Instance.IsUILocked = true;
        CommerceMessages.BuyOfferInGame(_listing.symbol, _offer.symbol, OnResponse, ErrorPanel.DoStandardErrorUnlockUI);
    }

    void OnUse()
    {
        UIMgr.Instance.IsUILocked = true;
        // Consumes a quantity of one item per click against this timer's id.
        ConsumableMessages.UseSpeedupOnTimer(
            speedup.symbol,
            1,
            timer.id,
            OnResponse,
            ErrorPanel.DoStandardErrorUnlockUI);
    }

    void OnResponse(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        Set(timer, speedup);
    }
}
