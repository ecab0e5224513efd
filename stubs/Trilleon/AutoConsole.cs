// Stand-in for Trilleon's AutoConsole: the automation run's messages, kept in memory for AUTOMATION_REQUEST and copied to the engine log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TrilleonAutomation
{
	public static class AutoConsole
	{
		static readonly List<string> sMessages = new List<string>();

		public static void PostMessage(string message)
		{
			sMessages.Add(message);
			Debug.Log(message);
		}

		/// <summary>The last count messages, oldest first, one a line.</summary>
		public static string ReturnLatestLogs(int count)
		{
			int start = Math.Max(0, sMessages.Count - count);
			return string.Join("\n", sMessages.GetRange(start, sMessages.Count - start));
		}
	}
}
