// Stand-in for Unibill's PurchasableItem: a product as the store offers it; here never available and without a price.
namespace Unibill
{
	public class PurchasableItem
	{
		internal PurchasableItem(string id)
		{
			Id = id;
			isoCurrencySymbol = "";
		}

		public string Id { get; private set; }
		public bool AvailableToPurchase { get; private set; }
		public string isoCurrencySymbol { get; private set; }
		public decimal priceInLocalCurrency { get; private set; }
	}
}
