/*
 * Category logging helpers: each public method carries Conditional attributes, so its calls are
 * compiled in only where SPEW_ALL or that category's symbol is defined, and are removed entirely
 * otherwise, arguments included. Calls that remain go through DoSpew, which writes to the Unity
 * console when filter is empty or the finished text contains it.
 */
using UnityEngine;
using System.Linq;

public class Spew
{
	/// <summary>
	/// Case-sensitive substring shared by all categories; with filter Net, a message of net lost is
	/// dropped while Net lost is logged.
	/// </summary>
	public static string filter = string.Empty;

	/// <summary>
	/// Formats with string.Format before filtering, so the filter matches the finished text, and a
	/// format string that does not fit args throws here.
	/// </summary>
	static void DoSpew (string msg, params object[] args)
	{
		var finalText = string.Format (msg, args);
		if (string.IsNullOrEmpty (filter) || finalText.Contains (filter))
			UnityEngine.Debug.Log (finalText);
	}
	static void DoSpew (object msg)
	{
		// msg must be non-null, since ToString is called on it.
		var finalText = msg.ToString();
		if (string.IsNullOrEmpty (filter) || finalText.Contains (filter))
			UnityEngine.Debug.Log (finalText);
	}

	/// <summary>
	/// The symbols are checked where each call is compiled: defining either one in the calling code
	/// keeps the call, while the method body itself is always compiled.
	/// </summary>
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_PLATFORM")]
	public static void LogPlatform (object msg)
	{
		DoSpew (msg);	
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_NETMSG")]
	public static void LogNetMsg (object msg)
	{
		DoSpew (msg);
	}

	/// <summary>
	/// Shares SPEW_NETMSG with LogNetMsg, so both switch on together.
	/// </summary>
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_NETMSG")]
	public static void LogNetMsgFormat (string msg, params object[] args)
	{
		DoSpew (msg, args);
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]	
	[System.Diagnostics.Conditional ("SPEW_NOTIFICATION")]
	public static void LogNotification (object msg)
	{
		DoSpew (msg);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_CHAT")]
	public static void LogChat (object msg)
	{
		DoSpew (msg);	
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_PUBNUB_SUBSCRIPTION")]
	public static void LogPubnubSubscription (object msg)
	{
		DoSpew (msg);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_TUTORIAL")]
	public static void LogTutorial (object msg)
	{
		DoSpew (msg);
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_UI")]
	public static void LogUI (object msg)
	{
		DoSpew (msg);	
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_TOUCH")]
	public static void LogTouch (object msg)
	{
		DoSpew (msg);
	}

	/// <summary>
	/// Shares SPEW_UI with LogUI.
	/// </summary>
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_UI")]
	public static void LogUIFormat (string msg, params object[] args)
	{
		DoSpew (msg, args);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_CUTSCENE")]
	public static void LogCutScene (object msg)
	{
		DoSpew (msg);
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_GRAPHICS")]
	public static void LogGraphics (object msg)
	{
		// Logs directly, skipping DoSpew, so filter does not apply to this category's plain
		// messages.
		UnityEngine.Debug.Log (msg.ToString ());
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_GRAPHICS")]
	public static void LogGraphicsFormat (string msg, params object[] args)
	{
		// The format variant goes through DoSpew, so the filter does apply here.
		DoSpew (msg, args);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_ASSETBUNDLE")]
	public static void LogAssetBundle (object msg)
	{
		DoSpew (msg);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_SERVERSTATE")]
	public static void LogServerState (object msg)
	{
		DoSpew (msg);	
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_IAP")]
	public static void LogInAppPurchase (object msg)
	{
		DoSpew (msg);	
	}
	
	/// <summary>
	/// Uses the SPEW_IAP symbol like LogInAppPurchase.
	/// </summary>
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_IAP")]
	public static void LogInAppPurchaseFormat (string msg, params object[] args)
	{
		DoSpew (msg, args);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_SOCIALPRESENCE")]
	public static void LogSocialPresence (object msg)
	{
		DoSpew (msg);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_AOI")]
	public static void LogAOI (object msg)
	{
		DoSpew (msg);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_BLUEPRINTBASE")]
	public static void LogBlueprintBase (object msg)
	{
		DoSpew (msg);
	}

	/// <summary>
	/// Named without the Log prefix, but logs like the others under SPEW_MAIL.
	/// </summary>
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_MAIL")]
	public static void Mail (object msg)
	{
		DoSpew (msg);	
	}

	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_MAIL")]
	public static void MailFormat (string msg, params object[] args)
	{
		DoSpew (msg, args);	
	}
	
	[System.Diagnostics.Conditional ("SPEW_ALL")]
	[System.Diagnostics.Conditional ("SPEW_CLOUDONCE")]
	public static void LogCloudOnce (object msg)
	{
		DoSpew (msg);
	}
}
