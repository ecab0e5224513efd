using Uniject;

namespace Unibill.Impl
{
	/// <summary>
	/// Provides an interface into the native billing interface and associated services
	/// </summary>
	public interface IRawBillingPlatformProvider
	{
		/// <summary>
		/// Gets an instance of the Raw interface for the GooglePlay billing platform
		/// </summary>
		/// <returns>The Raw Google Play billing interface</returns>
		IRawGooglePlayInterface getGooglePlay();

		/// <summary>
		/// Gets an instance of the Raw interface for the Amazon billing platform
		/// </summary>
		/// <returns>The Raw Amazon billing interface</returns>
		IRawAmazonAppStoreBillingInterface getAmazon();

		/// <summary>
		/// Gets an instance of the Raw interface for the Apple AppStore billing platform
		/// </summary>
		/// <returns>The Raw Apple AppStore billing interface</returns>
		IStoreKitPlugin getStorekit(); 

		/// <summary>
		/// Gets an instance of the Raw Samsung Apps billing interface
		/// </summary>
		/// <returns>The Raw Samsung Application billing interface</returns>
		IRawSamsungAppsBillingService getSamsung();

		/// <summary>
		/// Gets an instance of the Raw Load event listener
		/// </summary>
		/// <returns>The Raw Load event listenter</returns>
		ILevelLoadListener getLevelLoadListener();

		/// <summary>
		/// Gets an instance of the http client.
		/// </summary>
		/// <returns>The http client.</returns>
		/// <param name="util">Utilities used for the http client.</param>
		IHTTPClient getHTTPClient(IUtil util);
	}
}
