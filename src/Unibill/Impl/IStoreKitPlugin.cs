using Uniject;

namespace Unibill.Impl
{
	/// <summary>
	/// Provides an interface into the native Apple StoreKit plugin.
	/// </summary>
	public interface IStoreKitPlugin
	{
		/// <summary>
		/// Takes the Apple billing service as the callback that receives native results.
		/// </summary>
		void initialise(AppleAppStoreBillingService callback, IUtil util);
		bool unibillPaymentsAvailable();
		void unibillRequestProductData(string payload);
		void unibillPurchaseProduct(string productId);
		int countPendingTransactions();
		/// <summary>
		/// Pending and incomplete transactions are handled here, separately from finishing a single
		/// transaction by its identifier.
		/// </summary>
		void finishIncompleteTransactions();
		void finishTransaction(string transactionIdentifier);
		void unibillRestoreTransactions();
		void addTransactionObserver();
		void refreshAppReceipt();
	}
}
