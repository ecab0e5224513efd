// Stand-in for Trilleon's UnityConsoleBroker: hands a command to the game's in-game console and returns its answer.
using System;
using Wenzil.Console;

namespace TrilleonAutomation
{
	public static class UnityConsoleBroker
	{
		/// <summary>Runs a registered console command; args holds its arguments separated by spaces.</summary>
		public static string SendCommand(string command, string args)
		{
			string[] arguments = string.IsNullOrEmpty(args) ? new string[0] : args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			string answer = ConsoleCommandsDatabase.ExecuteCommand(command, arguments);
			AutoConsole.PostMessage(string.Format("Console {0} {1}: {2}", command, args, answer));
			return answer;
		}
	}
}
