using System;

namespace Unibill
{
	/// <summary>
	/// Unibill extensions for handling Apple specific concerns.
	/// </summary>
	public interface IAppleExtensions
	{
		/// <summary>
		/// Triggered in the event of a successful App Receipt refresh.
		/// Passes in the base64 representation of the updated receipt.
		/// </summary>
		event Action<string> onAppReceiptRefreshed;

		/// <summary>
		/// Triggered in the event of an App Receipt refresh failure.
		/// </summary>
		event Action onAppReceiptRefreshFailed;

		/// <summary>
		/// Refreshes the underlying App Receipt. This can succeed even in situations where no purchases have
		/// been previously made.
		/// Subscribe to onAppReceiptRefreshed and onAppReceiptRefreshFailed events before calling this method.
		/// </summary>
		void refreshAppReceipt();
	}
}
