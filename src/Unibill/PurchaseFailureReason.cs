/*
 * Lists reasons a purchase can fail; the default value 0 is BILLER_NOT_READY, not UNKNOWN.
 */
namespace Unibill
{
	public enum PurchaseFailureReason
	{
		BILLER_NOT_READY,
		BILLING_UNAVAILABLE,
		CANNOT_REPURCHASE_NON_CONSUMABLE,
		ITEM_UNAVAILABLE,
		SIGNATURE_INVALID,
		USER_CANCELLED,
		PAYMENT_DECLINED,
		UNKNOWN
	}
}
