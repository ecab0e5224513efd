// Stand-in for UnityEngine.Application: a desktop standalone player on this machine.
using System;
using System.IO;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
		Hungarian = Hugarian
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>The lowest level written to standard error; the setting UNITY_LOG_LEVEL (Log, Warning, Error) moves it.</summary>
		static readonly LogType sQuietBelow = ReadLogLevel();

		/// <summary>
		/// Always a Windows standalone player here; Unity reports the platform that is actually
		/// running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.WindowsPlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string bundleIdentifier { get { return "com.company.game"; } }
		public static string version { get { return "1.0"; } }

		/// <summary>Where the player keeps its files; the setting PERSISTENT_DATA_PATH moves it.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-client");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public static void OpenURL(string url)
		{
			// Only logs the address; Unity opens it through the operating system, such as in the
			// browser.
			Debug.Log("OpenURL: " + url);
		}

		public static void Quit()
		{
			// Only sends OnApplicationQuit; unlike Unity's player, the process does not exit.
			foreach (MonoBehaviour mb in MonoBehaviour.sLive.ToArray())
			{
				mb.SendMessageInternal("OnApplicationQuit");
			}
		}

		static LogType ReadLogLevel()
		{
			LogType level;
			return Enum.TryParse(Environment.GetEnvironmentVariable("UNITY_LOG_LEVEL"), true, out level) ? level : LogType.Log;
		}

		internal static void Write(string condition, string stackTrace, LogType type)
		{
			if (Severity(type) >= Severity(sQuietBelow))
			{
				Console.Error.WriteLine("[" + type + "] " + condition);
			}
			LogCallback handlers = logMessageReceived;
			if (handlers != null)
			{
				handlers(condition, stackTrace, type);
			}
		}

		static int Severity(LogType type)
		{
			return type == LogType.Log ? 0 : type == LogType.Warning ? 1 : 2;
		}
	}
}
