// Stand-in for Unibill's PurchaseEvent: a completed purchase and its receipt (the billing stand-in never raises one).
namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchaseEvent(PurchasableItem purchasedItem, string receipt)
		{
			PurchasedItem = purchasedItem;
			Receipt = receipt;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
	}
}
