/*
 * Holds the featured listing and its first offer; SetOffer reads offers[0], so the listing needs
 * at least one offer.
 */
using TalreRia;

namespace UI.FeaturedOffer
{
    public class FeaturedOfferModel
    {
        public FeaturedOfferModel()
        {
        }

        public void SetOffer(Listing listing)
        {
            Listing = listing;
            Offer = listing.offers[0];
        }

        public Listing Listing { get; private set; }

        public Offer Offer { get; private set; }
    }
}
