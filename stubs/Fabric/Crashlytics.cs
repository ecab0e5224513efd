// Stand-in for Fabric's Crashlytics: nothing is reported.
namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		public static void SetUserIdentifier(string identifier)
		{
		}

		public static void SetKeyValue(string key, string value)
		{
		}

		/// <summary>The process goes on.</summary>
		public static void Crash()
		{
		}
	}
}
