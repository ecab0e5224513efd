using System;
using UnityEngine;

/// <summary>
/// AppsFlyer event listener.
/// </summary>
public static class AppsFlyerDelegate
{	
	public static bool initComplete = false;
	
	/// <summary>
	/// Initialize AppsFlyer.
	/// </summary>
	public static void Initialize(IAppsFlyerEventHandler eventHandler)
	{
		// initComplete is set only after full setup. In a non-production environment, or after a
		// failed attempt, it stays false and a later call tries again.
		if (initComplete)
		{
			return;
		}
		
		try
		{
			string environment = Config.GetString("env");
			
			// Outside production nothing is configured and the handler never subscribes, so no
			// attribution events are sent.
			if (environment == "production")
			{
				// The AppsFlyer key is not sensitive data.
				string key = Config.GetString("appsflyer_dev_key");
				
				// Delegate a few events to the AppsFlyer framework.
				AppsFlyer.setAppsFlyerKey(key);
				AppsFlyer.setAppID(Application.bundleIdentifier);
				AppsFlyer.setIsSandbox(true);
				AppsFlyer.setIsDebug(true);
				AppsFlyer.trackAppLaunch();
				eventHandler.Initialize();
				initComplete = true;
			}
		}
		catch
		{
			Debug.LogWarning("[AppsFlyer] Unable to initialize AppsFlyer.");
		}
	}
}
