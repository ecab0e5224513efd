// Stand-in for the AppsFlyer SDK: nothing is sent; each call is recorded in memory, where tests read it.
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
	/// <summary>One line a call, oldest first: the method's name, then its arguments; a dictionary as key=value pairs joined by ','.</summary>
	public static readonly List<string> Recorded = new List<string>();

	public static void setAppsFlyerKey(string key)
	{
		Recorded.Add("setAppsFlyerKey " + key);
	}

	public static void setAppID(string appID)
	{
		Recorded.Add("setAppID " + appID);
	}

	public static void setIsSandbox(bool isSandbox)
	{
		Recorded.Add("setIsSandbox " + isSandbox);
	}

	public static void setIsDebug(bool isDebug)
	{
		Recorded.Add("setIsDebug " + isDebug);
	}

	public static void trackAppLaunch()
	{
		Recorded.Add("trackAppLaunch");
	}

	public static void setCurrencyCode(string currencyCode)
	{
		Recorded.Add("setCurrencyCode " + currencyCode);
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Recorded.Add("trackEvent " + eventName + " " + eventValue);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Recorded.Add("trackRichEvent " + eventName + " " + string.Join(",", eventValues.Select(p => p.Key + "=" + p.Value)));
	}
}
