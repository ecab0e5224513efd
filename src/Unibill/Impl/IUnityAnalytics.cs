namespace Unibill.Impl
{
	/// <summary>
	/// Submits transaction data to an analytics service.
	/// </summary>
	public interface IUnityAnalytics
	{
		/// <summary>
		/// The price is a decimal, which keeps currency amounts exact. The currency argument names
		/// the unit.
		/// </summary>
		void Transaction(string productId, decimal price, string currency, string receipt, string signature);
	}
}
