using Offers;

using VirtualList;

namespace TalreRia.CommerceWare
{
    /// <summary>
    /// Shown after an offer was bought: the offer and everything it gave.
    /// </summary>
    public class OffersFeedbackPanel : UIPanel
    {
        public OfferDisplay OfferView;

        public AbstractVirtualList obtainList;

        public override UIConfig.LayerNames Layer { get { return UIConfig.LayerNames.Confirmations; } }

        public static void View(Listing listing, Offer offer)
        {
            // The content is filled before Open, so the panel never shows an earlier offer.
            var panel = UIMgr.Instance.FindPanel<OffersFeedbackPanel>();
            panel.Show(listing, offer);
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

        protected override void OnExit()
        {
            base.OnExit();
            obtainList.Clear();
        }

        private void Show(Listing listing, Offer offer)
        {
            OfferView.SetOffer(listing, offer);
            obtainList.SetSourceAndCenterOn(new SimpleSource<Obtain, OfferObtainItemPrefab>(offer.obtain), 0);
        }
    }
}
