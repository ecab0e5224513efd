/*
 * Shows one march speed-boost item as a row with its icon, name and a single button. The button
 * uses an owned boost on the raiding party, or buys the boost's direct-purchase listing, or is
 * hidden when neither applies. Both actions lock the UI and send a server message. OnResponse then
 * unlocks the UI and calls Set again with the stored party and boost, so the button follows the
 * new quantity. Set must run first, because OnGet and OnUse read the fields it stores.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ServerData.GameData;
using ServerData;
using ServerData.Commerce;

public class MarchSpeedBoostArchetypeDisplay : MonoBehaviour {
	public ItemDisplay Item;
	public TextMeshProUGUI ItemName;
	public BuyButton UseButton;

	private RaidingParty raidingParty;
	private MarchSpeedBoostArchetype speedup;
	private TalreRia.Listing _listing;
	private TalreRia.Offer _offer;

	void Start () {
		Item.MinQuantityToShow = 0;
	}

	public void Set(RaidingParty raidingParty, MarchSpeedBoostArchetype speedup) {
		this.raidingParty = raidingParty;
		this.speedup = speedup;
		Item.Set(speedup);
		ItemName.text = speedup.Name;

		if (Character.Instance.GetItemQuantity(speedup) > 0) {
			UseButton.gameObject.SetActive (true);
			UseButton.Set (LanguageManager.Get ("SpeedUpPanelUse"), null, false, OnUse, null);
		} else {
			_listing = speedup.DirectPurchaseListing ();
			if (_listing != null) {
				// Only the first offer is used, and its price amount is shown as a cost in the
				// Ammo resource.
				_offer = _listing.offers [0];
				CommerceCost cost = new CommerceCost (GameData.Instance.GetResource (ResourceDescription.Type.Ammo), _offer.price.amount);
				UseButton.gameObject.SetActive (true);
				UseButton.Set (LanguageManager.Get ("SpeedUpPanelGet"), new [] { cost }, true, OnGet, null);
			} else {
				UseButton.gameObject.SetActive (false);
			}
		}
	}

	private void OnGet() {
		UIMgr.Instance.IsUILocked = true;
		CommerceMessages.BuyOfferInGame (_listing.symbol, _offer.symbol, OnResponse, ErrorPanel.DoStandardErrorUnlockUI);
	}

	private void OnUse() {
		UIMgr.Instance.IsUILocked = true;
		// Each press consumes exactly one boost from the owned stack.
		ConsumableMessages.UseConsumeableOnRaidingParty(speedup.symbol, 1, raidingParty.id, OnResponse, ErrorPanel.DoStandardErrorUnlockUI);
	}

	private void OnResponse(NetMsg.Response response) {
		UIMgr.Instance.IsUILocked = false;
		Set(raidingParty, speedup);
	}
}
