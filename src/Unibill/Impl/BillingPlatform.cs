/*
 * Lists the billing platforms; GooglePlay is value 0, the enum default.
 */
namespace Unibill.Impl
{
	public enum BillingPlatform {
		GooglePlay,
		AmazonAppstore,
		SamsungApps,
		AppleAppStore,
		MacAppStore,
		WindowsPhone8,
		Windows8_1,
		UnityEditor,
		Facebook
	}
}
