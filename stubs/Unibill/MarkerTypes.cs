// Stand-in for Unibill and Uniject types that their interfaces name and nothing calls: markers only, no members.
namespace Unibill.Impl
{
	public interface IBillingServiceCallback
	{
	}

	public interface IRawGooglePlayInterface
	{
	}

	public interface IRawAmazonAppStoreBillingInterface
	{
	}

	public interface IRawSamsungAppsBillingService
	{
	}

	public class AppleAppStoreBillingService
	{
	}
}

namespace Uniject
{
	public interface IUtil
	{
	}

	public interface IHTTPRequest
	{
	}

	public class PostParameter
	{
	}
}
