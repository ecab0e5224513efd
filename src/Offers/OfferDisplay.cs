/*
 * Base display for a store offer. SetOffer stores the listing and offer for subclasses, then fills
 * the images and the first title and description, using empty text when those lists are empty.
 */
using TalreRia;
using TMPro;
using UnityEngine;

namespace Offers {
	public class OfferDisplay : MonoBehaviour
	{
		public WebSprite smallImage;
		public WebSprite mediumImage;
		public WebSprite largeImage;
		public TMP_Text nameLabel;
		public TMP_Text descriptionLabel;

		/// <summary>
		/// Kept for subclasses; the carousel card reads it when pressed.
		/// </summary>
		protected Listing _listing;
		protected Offer _offer;

		public virtual void SetOffer( Listing listing, Offer offer, IPurchaseListener purchaseListener = null )
		{
			_listing = listing;
			_offer = offer;

			SetImages();

			nameLabel.text = offer.titles.Count > 0 ? offer.titles[0] : string.Empty;
			descriptionLabel.text = offer.descriptions.Count > 0 ? offer.descriptions[0] : string.Empty;
		}

		/// <summary>
		/// Uses only the first image set. Slots left unassigned are skipped, and with no images
		/// every assigned slot is cleared.
		/// </summary>
		protected void SetImages()
		{
			if( _offer.images.Count > 0 )
			{
				if( smallImage != null )
				{
					smallImage.ImageRef = _offer.images[0].small;
				}
				if( mediumImage != null )
				{
					mediumImage.ImageRef = _offer.images[0].medium;
				}
				if( largeImage != null )
				{
					largeImage.ImageRef = _offer.images[0].large;
				}
			}
			else
			{
				if(smallImage != null)
				{
					smallImage.ImageRef = null;
				}
				if( mediumImage != null )
				{
					mediumImage.ImageRef = null;
				}
				if( largeImage != null )
				{
					largeImage.ImageRef = null;
				}
			}
		}
	}
}
