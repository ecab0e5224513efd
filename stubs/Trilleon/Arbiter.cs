// Stand-in for Trilleon's Arbiter: takes automation commands as JSON and hands them to the AutomationMaster beside it.
using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace TrilleonAutomation
{
	public class Arbiter : MonoBehaviour
	{
		/// <summary>The channel this client's automation talks on, and the one of the client it runs beside.</summary>
		public string channelName = string.Empty;
		public string buddyChannelName = string.Empty;

		/// <summary>
		/// A JSON array of command objects, such as [{"automation_command":"rt DEMO"}]. "rt" runs
		/// the tests of a category, or the one test, named after it.
		/// </summary>
		public void ReceiveMessage(string message)
		{
			List<object> entries = Json.Deserialize(message) as List<object>;
			if (entries == null)
			{
				AutoConsole.PostMessage("Ignored an automation message that is not a JSON array: " + message);
				return;
			}
			foreach (object entry in entries)
			{
				Dictionary<string, object> fields = entry as Dictionary<string, object>;
				object command;
				if (fields != null && fields.TryGetValue("automation_command", out command) && command is string)
				{
					HandleCommand((string)command);
				}
			}
		}

		void HandleCommand(string command)
		{
			string[] parts = command.Trim().Split(new[] { ' ' }, 2);
			switch (parts[0].ToLowerInvariant())
			{
				case "rt":
					GetComponent<AutomationMaster>().LaunchTests(parts.Length > 1 ? parts[1].Trim() : string.Empty);
					break;
				default:
					AutoConsole.PostMessage("Unknown automation command: " + command);
					break;
			}
		}
	}
}
