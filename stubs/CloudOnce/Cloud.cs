// Stand-in for CloudOnce's Cloud: the entry point, with a local provider that is ready at once.
using Trollpants.CloudOnce.Internal.Providers;

namespace Trollpants.CloudOnce
{
	public static class Cloud
	{
		static readonly LocalCloudProvider sProvider = new LocalCloudProvider();

		public static ICloudProvider Provider
		{
			get { return sProvider; }
		}
	}
}
