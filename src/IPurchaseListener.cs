/*
 * Receives a purchase outcome: success, an error with its ErrorCode, cancellation or delay.
 */
using TalreRia;

public interface IPurchaseListener
{
	void OnSuccess();
	void OnError(ErrorCode errorCode);
	void OnCancelled();
	void OnDelayed();
}
