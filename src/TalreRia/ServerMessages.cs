/*
 * Fetches an optional launch message from a text file on a web server and picks the localized
 * title and text for the current language and environment. RequestMessageDataAsCoroutine must be
 * run as a Unity coroutine. It starts the download, waits up to kTimeout seconds, then fills the
 * enabled environment list and the per-language message map from the JSON. The GetMessage
 * overloads read those collections afterwards and return null until data has been loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SmallerJSON;

namespace TalreRia
{
	public class ServerLaunchMessage : JsonSerializable.ISerializable
	{
		public string title;
		public string text;

		public ServerLaunchMessage()
		{
		}

		public void Serialize (JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("title", ref title);
			s.Serialize("text", ref text);
		}
	}
	
	public class ServerLaunchMessageStatus : JsonSerializable.ISerializable 
	{
		private const int kTimeout = 5; // Timeout is in seconds
		private Dictionary<string, ServerLaunchMessage> mLocalizedMessages;
		private List<string> mEnabledEnvironments;
		public ServerLaunchMessageStatus()
		{
			mEnabledEnvironments = new List<string>();
			mLocalizedMessages = new Dictionary<string, ServerLaunchMessage>();
		}
		
		public void Serialize (JsonSerializable.IStreamSerializer s)
		{
			s.SerializeList("enabledEnvironments", ref mEnabledEnvironments);
			s.SerializeDictionary<ServerLaunchMessage>("message", ref mLocalizedMessages);
		}
		
		public ServerLaunchMessage GetMessage()
		{
			string language = "en";
			
			if (Account.Instance.lang != null) {
				language = Account.Instance.lang;	// Devs only.
			} else {
				// Without an account language, the system language's ISO code is lowercased before
				// the lookup.
				language = LanguageManager.ISOCodeFromSystemLanguage(Application.systemLanguage).ToString().ToLower();
			}
			return GetMessage(language);
		}
		
		public ServerLaunchMessage GetMessage(string inLanguageCode)
		{
			string env = Config.GetString("env");
			return GetMessage(inLanguageCode, env);
		}

		public ServerLaunchMessage GetMessage(string inLanguageCode, string inEnvironment)
		{
			ServerLaunchMessage message = null;
			
			// Any environment not listed in enabledEnvironments gets null, whatever the language.
			if (mEnabledEnvironments.Contains(inEnvironment))
			{
				mLocalizedMessages.TryGetValue(inLanguageCode, out message);
				if (message == null)
				{
					mLocalizedMessages.TryGetValue("en", out message); // If we fail to find a message then try to return "en"
				}
			}
			return message;
		}

		private WWW StartRequest(string inPlatform = null)
		{
			string platform = string.Empty;
			if (inPlatform != null)
			{
				platform = "-" + inPlatform;
			}

			string server = Config.GetString("game_name");
			// With launch_message_url U, game_name "g" and platform "ios", the URL is U +
			// "g-ios-status-message.txt?z=" + a random number, so each request has a different
			// query string. Without a platform the "-ios" part is dropped.
			string url = string.Format("{3}{0}{1}-status-message.txt?z={2}", server, platform, UnityEngine.Random.Range(0, int.MaxValue) ^ 0x13377AA7, Config.GetString("launch_message_url"));
			WWW www = new WWW(url);
			return www;
		}
		
		private void ProcessRequest(WWW inRequest)
		{
			// After a timeout the request may still be unfinished. In that case nothing is parsed
			// and earlier data stays as it was.
			if (inRequest.isDone == false)
			{
				return;
			}
			IDictionary<string, object> dictionary = Json.Deserialize(inRequest.bytes) as IDictionary<string, object>;
			if (inRequest.isDone == true && dictionary != null)
			{
				JsonSerializable.Deserialize(this, dictionary, JsonSerializable.ListMode.kReplace);
			}
		}

		public static string GetMessagePlatform()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.IPhonePlayer:
					return "ios";
				case RuntimePlatform.Android:
					return "android";
				case RuntimePlatform.WebGLPlayer:
					return "webgl";
				default:
					return null;
			}
		}

		public IEnumerator RequestMessageDataAsCoroutine(string inPlatform = null)
		{
			WWW request = this.StartRequest(inPlatform);
			float startTime = Time.realtimeSinceStartup;
			// realtimeSinceStartup ignores Time.timeScale, so the timeout still runs out while the
			// game is paused.
			while (request.isDone == false && (Time.realtimeSinceStartup - startTime) < kTimeout)
			{
				yield return null;
			}
			ProcessRequest(request);
			yield break;
		}
	}
}
