// Stand-in for Wenzil.Console's Console component: its static Log keeps every line in memory, where the host and tests read it.
using System.Collections.Generic;
using UnityEngine;

namespace Wenzil.Console
{
	public class Console : MonoBehaviour
	{
		static readonly List<string> sLog = new List<string>();

		public static void Log(string message)
		{
			sLog.Add(message);
		}

		/// <summary>The lines logged so far, oldest first: the log itself, so a reader may clear it.</summary>
		public static List<string> ReadLog()
		{
			return sLog;
		}
	}
}
