// Stand-in for Wenzil.Console's ConsoleCommandsDatabase: the registry of console commands, looked up by name or alias in any case.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Wenzil.Console
{
	public static class ConsoleCommandsDatabase
	{
		/// <summary>Every name and alias; the aliases of one registration share one command.</summary>
		static readonly Dictionary<string, ConsoleCommand> sCommands = new Dictionary<string, ConsoleCommand>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Registering a name again replaces its command.</summary>
		public static void RegisterCommand(string name, string description, string usage, ConsoleCommandCallback callback)
		{
			sCommands[name] = new ConsoleCommand(name, description, usage, callback);
		}

		/// <summary>One command under every alias; the first alias is its name.</summary>
		public static void RegisterCommand(string[] aliases, string description, string usage, ConsoleCommandCallback callback)
		{
			var command = new ConsoleCommand(aliases[0], description, usage, callback);
			foreach (string alias in aliases)
			{
				sCommands[alias] = command;
			}
		}

		public static void ClearAll()
		{
			sCommands.Clear();
		}

		/// <summary>Each command once, in name order.</summary>
		public static IEnumerable<ConsoleCommand> AllCommands()
		{
			return sCommands.Values.Distinct().OrderBy(c => c.name, StringComparer.OrdinalIgnoreCase).ToList();
		}

		public static bool TryGetCommand(string name, out ConsoleCommand command)
		{
			return sCommands.TryGetValue(name, out command);
		}

		/// <summary>The command's answer, or "Command NAME not found." for an unknown name.</summary>
		public static string ExecuteCommand(string name, params string[] args)
		{
			ConsoleCommand command;
			if (!sCommands.TryGetValue(name, out command))
			{
				return string.Format("Command {0} not found.", name);
			}
			return command.callback(args);
		}
	}
}
