/*
 * Wraps a store listing in a confirmation-layer popup and leaves its display to
 * FeaturedOfferController, which must be assigned before View runs. View shows the listing, stores
 * the close callback and opens the panel. Exiting hides the controller's content and then calls
 * the stored callback.
 */
using System;

using UI.FeaturedOffer;

using UnityEngine;

/// <summary>
/// Panel that shows a featured store offer.
/// </summary>
public class FeaturedOfferPanel : UIPanel
{
    private System.Action _onCloseAction;

    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Confirmations; } }

    public static void View(TalreRia.Listing listing, Action closePanelAction = null)
    {
        var panel = UIMgr.Instance.FindPanel<FeaturedOfferPanel>();

        // Show the panel
        panel.ShowOfferPanel(listing);
        panel._onCloseAction = closePanelAction;
        panel.Open();
    }

    public FeaturedOfferController OfferController { get; set; }

    public override void Awake()
    {
        base.Awake();
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnExit()
    {
        base.OnExit();

        Hide();
        // The callback is not cleared, so it runs on every exit until another View call replaces
        // it.
        if (_onCloseAction != null)
            _onCloseAction();
    }
    public void ShowOfferPanel(TalreRia.Listing listing)
    {
        OfferController.ShowOffer(listing);
    }

    private void Hide()
    {
        OfferController.Hide();
    }
}
