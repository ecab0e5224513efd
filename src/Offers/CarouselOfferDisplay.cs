/*
 * Carousel card for an offer. On top of the base offer display it adds a countdown and the first
 * obtain entry's icon and quantity, and pressing it opens the featured offer panel for its
 * listing.
 */
using TalreRia;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Offers {
	public class CarouselOfferDisplay : PurchaseableOfferDisplay
	{
		public WebSprite featuredIcon;
		public TMP_Text featuredQuantity;
		public Button button;
		public TimerDisplay timer;

		private void Awake()
		{
			button.onClick.AddListener( OnPressed );
		}

		private void OnDestory()
		{
			button.onClick.RemoveListener( OnPressed );
		}

		private void OnPressed()
		{
			FeaturedOfferPanel.View( _listing );
		}

		public override void SetOffer( Listing listing, Offer offer, IPurchaseListener purchaseListener = null )
		{
			base.SetOffer( listing, offer, purchaseListener );

			timer.Set( listing.timeSecondsRemain );

			// Only the first obtain entry is shown. A reward supplies both icon and quantity;
			// otherwise the icon is cleared and the raw count is shown.
			Obtain obtain = offer.obtain[0];
			if( obtain.reward != null )
			{
				featuredIcon.ImageRef = obtain.reward.icon;
				// "#,##0" groups digits with no decimals, so 12500 shows as "12,500" in a culture
				// that groups with commas.
				featuredQuantity.text = obtain.reward.Quantity.ToString( "#,##0" );
			}
			else
			{
				featuredIcon.ImageRef = null;
				featuredQuantity.text = obtain.count.ToString( "#,##0" );
			}
		}
	}
}
