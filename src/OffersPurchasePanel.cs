using Offers;

/// <summary>
/// The currency store: every offer of the "currency_store" store, which the player buys with real
/// money.
/// </summary>
public class OffersPurchasePanel : UIPanel
{
    public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Popup; } }

    /// <summary>
    /// Set by CurrencyOffersLoader in its Awake.
    /// </summary>
    public OffersController CurrencyController { get; set; }

    public static void View()
    {
        OffersPurchasePanel panel = UIMgr.Instance.FindPanel<OffersPurchasePanel>();
        panel.Open();
    }

    public override void Awake()
    {
        base.Awake();
        EscapeButton.onClick.AddListener(Close);
    }

    protected override void OnDestroy()
    {
        EscapeButton.onClick.RemoveListener(Close);
        base.OnDestroy();
    }

    protected override void OnEnter()
    {
        base.OnEnter();
        CurrencyController.ShowView();
    }

    protected override void OnExit()
    {
        base.OnExit();
        CurrencyController.HideView();
    }
}
