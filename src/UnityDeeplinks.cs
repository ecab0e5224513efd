/*
 * Records the URL the app was opened with, passed to onDeeplink, and reads its query parameters.
 * OnSet fires true when a link arrives, or false on the third Update if none has arrived yet.
 * _deepLinkHistory logs each event with its time.
 */
using UnityEngine;
using UnityEngine.Events;

public class UnityDeeplinks : MonoBehaviour
{
	private static string _DEFAULT = "Not Initialized. No Value Set";

	public static string openUrlValue = _DEFAULT;
	public static bool wasSet  = false;
	public static event UnityAction<bool> OnSet;

	public static string _deepLinkHistory = string.Empty;

	void Start()
	{
		_deepLinkHistory += "init " + Time.realtimeSinceStartup + "\r\n";
	}

	int c = 0;
	void Update()
	{
		c++;
		// c keeps counting, so this fires at most once.
		if(c == 3 && !wasSet)
		{
			OnSet(false);
		}
	}

	public void onDeeplink(string deeplink)
	{
		wasSet = true;

		// A null link still marks wasSet but keeps the earlier openUrlValue.
		if(deeplink == null)
			_deepLinkHistory += "set null " + Time.realtimeSinceStartup + "\r\n";
		else
		{
			_deepLinkHistory += "set : " + deeplink + " " + Time.realtimeSinceStartup + "\r\n" ;
			openUrlValue = deeplink;
		}

		OnSet(true);
	}

	public static string GetParameter(string name)
	{
		_deepLinkHistory += "request " + name + " " + Time.realtimeSinceStartup + "\r\n";

		if(openUrlValue == _DEFAULT)
			return string.Empty;

		string[] splitter = openUrlValue.Split('?');
		if(splitter.Length != 2)
			return string.Empty;

		string rest = splitter[1];
		string[] values = rest.Split('&');

		foreach(string val in values)
		{
			string[] valuePair = val.Split('=');
			if(valuePair[0].ToLower() == name.ToLower() && valuePair.Length > 1)
				return valuePair[1];
		}

		return string.Empty;
	}
}
