/*
 * Hosts two alternative modes in one confirmation-layer panel. ShowExchangePanel hides the
 * purchase controller and shows a resource exchange for the given costs. ShowPurchasePanel hides
 * the exchange and starts a premium-currency purchase, with this panel as the listener. Either way
 * a callback is stored that runs only when the exchange or purchase succeeds, after which the
 * panel closes.
 */
using UI;
using UI.PurchasePopup;
using UI.ResourceExchange;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ServerData.Commerce;
using TMPro;

/// <summary>
/// UI for currency purchase or exchange during waiting periods
/// </summary>
public class PurchasePopupPanel : UIPanel, IPurchaseListener {

	public TextMeshProUGUI actionDescTxt;
    public BuyButton actionBtn;
    public Button storeBtn;

    public CostsDisplay currencyBalances;
    /// <summary>
    /// When this is null, the exchange button requests nothing and a success leaves the panel open.
    /// </summary>
    private UnityAction ClickCallback;

    public override UIConfig.LayerNames Layer
    {
        get
        {
            return UIConfig.LayerNames.Confirmations;
        }
    }

    public PurchasePopupController PurchaseController { get; set; }
    public ResourceExchangeController ExchangeController { get; set; }

    public override void Awake()
    {
        base.Awake();
        actionBtn.SetOnClick(HandleExchangeClicked);
        EscapeButton.onClick.AddListener(Close);
        storeBtn.onClick.AddListener(OnStoreButtonPressed);
    }

	protected override void OnDestroy()
	{
		base.OnDestroy();
		EscapeButton.onClick.RemoveListener(Close);
		storeBtn.onClick.RemoveListener(OnStoreButtonPressed);
	}

	protected override void OnExit()
    {
        base.OnExit();
        Hide();
    }

    public void ShowExchangePanel(IList<ICommerceCost> costs, UnityAction onClick, string actionContext = "")
    {
        // PurchaseController and ExchangeController are assigned from outside and must be set
        // before either Show method is called.
        PurchaseController.Hide();

        this.ClickCallback = onClick;
        ExchangeController.Show(costs, actionContext);
    }

    public void ShowPurchasePanel(ICommerceCost premiumCurrencyCost, UnityAction onClick)
    {
        ExchangeController.Hide();
        this.ClickCallback = onClick;
        PurchaseController.ShowPurchase(premiumCurrencyCost, this);
    }

    #region IPurchaseListner
    public void OnSuccess()
    {
		// The UI is unlocked before the callback check, so a purchase without a callback still
		// releases the lock.
		UIMgr.Instance.IsUILocked = false;

        if (ClickCallback != null)
        {
            ClickCallback();

            Close();
        }
    }

    public void OnError(TalreRia.ErrorCode errorCode)
    {
    }

    public void OnCancelled()
    {

    }

    public void OnDelayed()
    {
    }
    #endregion

    #region Button Clicks
    public void HandleExchangeClicked()
    {
        if (ClickCallback != null)
        {
            // ExchangeController asks for confirmation first and calls HandleExchange only after
            // that.
            ExchangeController.ConfirmExchange(HandleExchange);
        }
    }

    private void OnStoreButtonPressed()
    {
        // Closes this popup before opening the offers store.
        Close();
        OffersPurchasePanel.View();
    }

    private void HandleExchange()
    {
        // Locks the UI until the server replies; OnExchangeSuccess releases the lock on success.
        UIMgr.Instance.IsUILocked = true;
        ExchangeController.ExchangeResources(OnExchangeSuccess, ErrorPanel.DoStandardErrorUnlockUI);
    }

    private void OnExchangeSuccess(NetMsg.Response response)
    {
        UIMgr.Instance.IsUILocked = false;
        if (ClickCallback != null)
        {
            ClickCallback();
            Close();
        }
    }
    #endregion

    #region Helpers
    private void Hide()
    {
        ExchangeController.Hide();
        PurchaseController.Hide();
    }

    #endregion
}
