/*
 * Connects the featured-offer model, view and panel. ShowOffer stores the listing in the model and
 * then asks the view to show it, and the view reads the listing and offer back through this
 * controller. Hide and ClosePanel pass straight through to the view and the panel.
 */
using TalreRia;

namespace UI.FeaturedOffer
{
    public class FeaturedOfferController
    {
        public FeaturedOfferController(FeaturedOfferModel model, FeaturedOfferView view, FeaturedOfferPanel panel)
        {
            this.Model = model;
            this.View = view;
            this.Panel = panel;
        }

        private FeaturedOfferModel Model { get; set; }

        private FeaturedOfferView View { get; set; }

        private FeaturedOfferPanel Panel { get; set; }

        public Listing Listing
        {
            get
            {
                return Model.Listing;
            }
        }

        public Offer Offer
        {
            get
            {
                return Model.Offer;
            }
        }

        /// <summary>
        /// The model must be set before View.Show, because Show reads Listing and Offer back
        /// through this controller.
        /// </summary>
        public void ShowOffer(Listing listing)
        {
            Model.SetOffer(listing);
            View.Show();
        }

        public void Hide()
        {
            View.Hide();
        }

        public void ClosePanel()
        {
            Panel.Close();
        }
    }
}
