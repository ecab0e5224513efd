// Stand-in for Fabric's Crashlytics: nothing is reported; each call is recorded in memory, where tests read it.
using System.Collections.Generic;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		/// <summary>One line a call, oldest first: "SetUserIdentifier id", "SetKeyValue key value", "Crash".</summary>
		public static readonly List<string> Recorded = new List<string>();

		public static void SetUserIdentifier(string identifier)
		{
			Recorded.Add("SetUserIdentifier " + identifier);
		}

		public static void SetKeyValue(string key, string value)
		{
			Recorded.Add("SetKeyValue " + key + " " + value);
		}

		/// <summary>Records the request; the process goes on.</summary>
		public static void Crash()
		{
			Recorded.Add("Crash");
		}
	}
}
