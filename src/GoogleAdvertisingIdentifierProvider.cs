/*
 * Reads the Android advertising ID through JNI and returns it from a coroutine. The coroutine
 * polls until the value is ready or five seconds pass. FetchGoogleAdvertisingIdentifier writes the
 * shared _advertisingIdentifier and _isReady fields, either in a runnable posted to the Android UI
 * thread or in its catch block, and the coroutine reads them after its wait loop ends.
 */
using System;
using System.Collections;
using TalreRia;
using UnityEngine;

public class GoogleAdvertisingIdentifierProvider : PlatformService, IAdvertisingIdentifierProvider
{
	private const string ProviderName = "Google";
	private const float FetchTimeout = 5f;
	private string _advertisingIdentifier;
	private bool _isReady;

	private readonly WaitForSeconds _waitInterval = new WaitForSeconds(0.1f);

	public void GetIdentifier(Action<AdvertisingIdentifier> onComplete)
	{
		GetResponseHandler().StartCoroutine(GetGoogleIdentifier(onComplete));
	}

	private IEnumerator GetGoogleIdentifier(Action<AdvertisingIdentifier> onComplete)
	{
		FetchGoogleAdvertisingIdentifier();

		var startTime = Time.realtimeSinceStartup;
		var isTimedOut = false;

		// Polls every 0.1 s and measures elapsed time with realtimeSinceStartup; on timeout the
		// callback gets whatever _advertisingIdentifier holds, possibly null.
		while (!_isReady && !isTimedOut)
		{
			yield return _waitInterval;
			isTimedOut = (Time.realtimeSinceStartup - startTime) > FetchTimeout;
		}

		onComplete(new AdvertisingIdentifier(ProviderName, _advertisingIdentifier));
	}

	private void FetchGoogleAdvertisingIdentifier()
	{
		try
		{
			var unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			var currentActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			var advertisingClass = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
			var adInfo = advertisingClass.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);

			currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
			{
				// When limit ad tracking is on, the ID is withheld and null is reported.
				var isLimitAdTracking = adInfo.Call<bool>("isLimitAdTrackingEnabled");
				Debug.LogFormat("AdvertisingIdentifier: LimitTracking: {0}", isLimitAdTracking);
				_advertisingIdentifier = isLimitAdTracking ? null : adInfo.Call<string>("getId");
				_isReady = true;
			}));
		}
		catch (Exception exception)
		{
			Debug.LogException(exception);
			_advertisingIdentifier = null;
			_isReady = true;
		}
	}
}
