/*
 * Shows a popup for an empty world-map tile that lets the player either spend a placement teleport
 * item on that tile or buy one. View stores the tile on the single shared panel and opens it.
 * OnEnter then fills in the position text, caches the placement teleport archetype and calls
 * UpdateButton to pick the button's mode. Using the teleport goes through a confirmation popup,
 * then a locked-UI request; a successful use closes the panel, while a successful purchase unlocks
 * the UI and re-runs UpdateButton so the button can switch from Get to Use.
 */
using Core.Utility.GameEvents;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The work panel shows when you click an empty tile on world map
/// </summary>
public class EmptyTilePanel : UIPanel
{
    #region Public Unity Fields
    //Title
    [Header("Title Group")]
    public TextMeshProUGUI titleTxt;
    public TextMeshProUGUI positionTxt;

    //Buttons
    public BuyButton UseButton;
    #endregion

    #region Private Variables
    /// <summary>
    /// Set by View before Open; OnEnter and both confirmation steps read its x and y, so it must be
    /// set before the panel enters.
    /// </summary>
    private WorldTile _tile;
    /// <summary>
    /// Kept across openings: OnEnter only scans the archetype cache while this is still null.
    /// </summary>
    private TeleportArchetype _teleport;
    /// <summary>
    /// Set only on the purchase branch of UpdateButton, and read later by OnGet together with
    /// _offer.
    /// </summary>
    private TalreRia.Listing _listing;
    private TalreRia.Offer _offer;
    #endregion
    #region Properties
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    #endregion

    #region Public methods

    /// <summary>
    /// FindPanel hands back the one panel instance, so the tile is assigned before Open because
    /// OnEnter reads it straight away.
    /// </summary>
    public static UIPanel View(WorldTile tile)
    {
        var panel = UIMgr.Instance.FindPanel<EmptyTilePanel>();
        panel._tile = tile;
        panel.Open();
        return panel;
    }
    #endregion

    #region Private Methods
    private void Start()
    {
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        if (positionTxt != null)
        {
            positionTxt.text = LanguageManager.Get("NodeDetailsPosition", _tile.x, _tile.y);
        }

        _teleport = _teleport ?? FindPlacementTeleport();
        UpdateButton();
    }

    private TeleportArchetype FindPlacementTeleport()
    {
        var items = ItemArchetypeCache.Instance.GetArchetypes<TeleportArchetype>();
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i].Placement)
            {
                return items[i];
            }
        }

        // Reached when no teleport archetype has Placement set; because of the caching in OnEnter,
        // this also means every later opening retries the scan.
        throw new Exception("Failed to find placement teleport. Game data is missing.");
    }

    private void UpdateButton()
    {
        // The owned count picks the mode: with 2 teleports the button shows Use at a cost of 1
        // teleport; with 0 it falls through to the purchase listing.
        if (Character.Instance.GetItemQuantity(_teleport) > 0)
        {
            var cost = new ServerData.Commerce.CommerceCost(_teleport, 1);
            UseButton.gameObject.SetActive(true);
            UseButton.Set(LanguageManager.Get("UseButton"), new[] { cost }, false, OnUse);
        }
        else
        {
            _listing = _teleport.DirectPurchaseListing();

            if (_listing != null)
            {
                // Only the first offer of the listing is priced and bought, and its price is shown
                // as an amount of GameData.Ammo.
                _offer = _listing.offers[0];
                var cost = new ServerData.Commerce.CommerceCost(GameData.Ammo, _offer.price.amount);
                UseButton.gameObject.SetActive(true);
                UseButton.Set(LanguageManager.Get("GetButton"), new[] { cost }, true, OnGet);
            }
            else
            {
                UseButton.gameObject.SetActive(false);
            }
        }
    }
    #endregion

    #region Event Handle
    private void OnUse()
    {
        ConfirmationPopupPanel
            .Build()
            .TTitle("EmptyTilePanelUseTeleportConfirmTitle")
            .TMessage("EmptyTilePanelUseTeleportConfirmMessage", _tile.x, _tile.y)
            .OnConfirm(OnUseConfirmed)
            .Show();
    }

    private void OnUseConfirmed()
    {
        // The UI stays locked until OnUseResponse or the standard error handler unlocks it.
        UIMgr.Instance.IsUILocked = true;
        ConsumableMessages.UsePlacementTeleport(_teleport.Symbol, _tile.x, _tile.y, OnUseResponse, ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnGet()
    {
        UIMgr.Instance.IsUILocked = true;
        CommerceMessages.BuyOfferInGame(_listing.symbol, _offer.symbol, OnGetResponse, ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnUseResponse(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        Close();
    }

    private void OnGetResponse(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        // Re-checking after a purchase turns the button into Use once the bought teleport shows up
        // in the character's quantity.
        UpdateButton();
    }
    #endregion
}
