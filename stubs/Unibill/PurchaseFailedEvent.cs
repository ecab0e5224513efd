// Stand-in for Unibill's PurchaseFailedEvent: a purchase that failed, and why.
namespace Unibill
{
	public class PurchaseFailedEvent
	{
		public PurchaseFailedEvent(PurchasableItem purchasedItem, PurchaseFailureReason reason)
		{
			PurchasedItem = purchasedItem;
			Reason = reason;
		}

		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }
	}
}
