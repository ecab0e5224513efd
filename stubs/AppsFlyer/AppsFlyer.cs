// Stand-in for the AppsFlyer SDK: nothing is sent.
using System.Collections.Generic;

/// <summary>
/// Each method is empty; the SDK reports these calls.
/// </summary>
public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
	}

	public static void setAppID(string appID)
	{
	}

	public static void setIsSandbox(bool isSandbox)
	{
	}

	public static void setIsDebug(bool isDebug)
	{
	}

	public static void trackAppLaunch()
	{
	}

	public static void setCurrencyCode(string currencyCode)
	{
	}

	public static void trackEvent(string eventName, string eventValue)
	{
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
	}
}
