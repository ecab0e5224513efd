/*
 * Wires the featured-offer pieces in Awake. It creates the model, builds the controller from the
 * inspector-assigned view and panel, then gives that controller to both, so View and Panel must be
 * assigned before this object awakes.
 */
using UnityEngine;

namespace UI.FeaturedOffer
{
    public class FeaturedOfferLoader : MonoBehaviour
    {
        public FeaturedOfferView View;

        public FeaturedOfferPanel Panel;

        public FeaturedOfferController Controller {get; set;}

        public FeaturedOfferModel Model {get; set;}

        void Awake()
        {
            this.Model = new FeaturedOfferModel();
            this.Controller = new FeaturedOfferController(this.Model, this.View, this.Panel);
            this.Panel.OfferController = this.Controller;
            this.View.Controller = this.Controller;
        }
    }
}
