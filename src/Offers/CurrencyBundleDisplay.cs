/*
 * Offer display that also shows the first obtain entry's count as a formatted amount, or empty
 * text when the offer obtains nothing.
 */
using TalreRia;
using TMPro;
using UI.Utility;

namespace Offers {
	public class CurrencyBundleDisplay : PurchaseableOfferDisplay
	{
		public TMP_Text amountLabel;

		public override void SetOffer( Listing listing, Offer offer, IPurchaseListener purchaseListener = null )
		{
			if( offer.obtain.Count > 0 )
			{
				amountLabel.text = ValueFormattingUtility.ItemValueToString( offer.obtain[0].count );
			}
			else
			{
				amountLabel.text = string.Empty;
			}
			base.SetOffer( listing, offer );
		}
	}
}
