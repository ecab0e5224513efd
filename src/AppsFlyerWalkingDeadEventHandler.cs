using System;
using UnityEngine;
using System.Collections.Generic;
using AlvaTra;
using TalreRia;

/// <summary>
/// Handler for AppsFlyer events related to Walking Dead.
/// </summary>
public class AppsFlyerWalkingDeadEventHandler: IAppsFlyerEventHandler
{
	/// <summary>
	/// Number of minutes needed for the AppsFlyer event to trigger.
	/// </summary>
	const float BuildTimerThreshold = 20f;
	
	/// <summary>
	/// Required headquarters upgrade level for AppsFlyer event to trigger.
	/// </summary>
	const int HeadquartersUpgradeThreshold = 6;

	/// <summary>
	/// Key in PlayerPrefs for build timers event.
	/// </summary>
	const string BuildTimerKey = "appsflyer.first.build_timer";
	
	/// <summary>
	/// Key in PlayerPrefs for guild join event.
	/// </summary>
	const string GuildJoinKey = "appsflyer.first.guild_join";
	
	/// <summary>
	/// Key in PlayerPrefs for headquarters upgrade event.
	/// </summary>
	const string HeadquartersUpgradeKey = "appsflyer.first.headquarters_upgrade";
	
	/// <summary>
	/// The value stored in PlayerPrefs after an event is registered.
	/// </summary>
	const string SentValue = "SENT";
	
	/// <summary>
	/// Initializes a new instance of the <see cref="AppsFlyerWalkingDeadEventHandler"/> class.
	/// </summary>
	public AppsFlyerWalkingDeadEventHandler()
	{
	}
	
	/// <summary>
	/// Initialize the Walking Dead event listener.
	/// </summary>
	public void Initialize()
	{
		// This runs only through AppsFlyerDelegate.Initialize, whose initComplete guard prevents
		// double subscription. Handlers are never removed. Character.Instance and
		// Account.Instance.guildInfo must already exist here.
		PurchaseDelegate.PurchaseSuccessful += OnPurchaseSuccessful;
		Character.Instance.TimersChanged += OnTimersChanged;
		Account.Instance.guildInfo.OnGuildLoaded += OnGuildLoaded;
		Character.Instance.BuildingsChanged += OnBuildingsChanged;
	}
	
	/// <summary>
	/// Handler when a purchase successfully completes.
	/// </summary>
	static void OnPurchaseSuccessful(PaymentTransaction purchase)
	{
		try
		{
			// Purchases are not deduplicated: every successful purchase is reported, with price
			// and currency passed as given.
			if (AppsFlyerDelegate.initComplete)
			{
				var purchaseData = new Dictionary<string, string>()
				{
					{ "af_currency", purchase.IsoCurrencySymbol },
					{ "af_revenue", purchase.PriceInLocalCurrency },
					{ "af_quantity", "1" }
				};

				AppsFlyer.trackRichEvent("twd_purchase_af", purchaseData);
			}
		}
		catch
		{
			Debug.LogWarning("[AppsFlyer] Unable to track purchase");
		}
	}
	
	/// <summary>
	/// Handler for timer changes.
	/// </summary>
	static void OnTimersChanged()
	{
		// No initComplete check is needed, because this handler is subscribed only after AppsFlyer
		// setup. The longest timer is computed on every change, even after the event was sent.
		float buildMinutes = GetLongestBuildingTimer();
		
		if (SentValue.Equals(PlayerPrefs.GetString(BuildTimerKey)))
		{
			// Already sent event.
			return;
		}
		
		// The threshold is inclusive: a builder timer of exactly 1200 seconds is 20 minutes and
		// fires.
		if (buildMinutes < BuildTimerThreshold)
		{
			// Too short.
			return;
		}
		
		// No parameters.
		var data = new Dictionary<string, string>();
		
		// Time threshold has been met.
		AppsFlyer.trackRichEvent("npe_twd_af", data);
		// The marker is written after tracking, so each local PlayerPrefs store reports this event
		// at most once.
		PlayerPrefs.SetString(BuildTimerKey, SentValue);
	}
	
	/// <summary>
	/// Get the longest builder timer in minutes.
	/// </summary>
	static float GetLongestBuildingTimer()
	{
		// originalDuration is treated as whole seconds, so 1500 becomes 25.0 minutes. With no
		// builder timers the result is 0, which never meets the threshold.
		var longestTimer = 0;
		
		foreach (var timer in Character.Instance.timers)
		{
			// Jobs only, not troop crafting.
			if (timer.ownerType == AlvaTra.Timer.OwnerType.Builder && timer.originalDuration > longestTimer)
			{
				longestTimer = timer.originalDuration;
			}
		}
		
		// Convert to float minutes.
		return longestTimer / 60f;
	}
	
	/// <summary>
	/// Handler for guild load.
	/// </summary>
	static void OnGuildLoaded()
	{
		if (SentValue.Equals(PlayerPrefs.GetString(GuildJoinKey)))
		{
			// Already sent event.
			return;
		}
		
		// Guild event.
		if (Account.Instance.guildInfo.IsMember())
		{
			// No need for parameters.
			AppsFlyer.trackEvent("alliance_twd_af", "joined");
			
			PlayerPrefs.SetString(GuildJoinKey, SentValue);
		}
	}
	
	/// <summary>
	/// Handler for building changes.
	/// </summary>
	static void OnBuildingsChanged()
	{
		var headquartersLevel = Character.Instance.BuildingManager.RV().Level();
		
		if (SentValue.Equals(PlayerPrefs.GetString(HeadquartersUpgradeKey)))
		{
			// Already sent event.
			return;
		}
		
		// Levels 6 and above fire. The first level seen at or past 6 is sent, which may be higher
		// than 6 if several upgrades happened between changes.
		if (headquartersLevel < HeadquartersUpgradeThreshold)
		{
			// Headquarters not high enough.
			return;
		}
		
		// Event has the upgrade level as a parameter.
		var data = new Dictionary<string, string>()
		{
			{ "af_level", headquartersLevel.ToString() }
		};
				
		// Upgrade has hit threshold level.
		AppsFlyer.trackRichEvent("hqlevel_twd_af", data);
		// Written after tracking, so later upgrades on this device are not reported again.
		PlayerPrefs.SetString(HeadquartersUpgradeKey, SentValue);
	}
}
