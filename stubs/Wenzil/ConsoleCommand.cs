// Stand-in for Wenzil.Console's ConsoleCommand: one registered console command.
namespace Wenzil.Console
{
	public class ConsoleCommand
	{
		public ConsoleCommand(string name, string description, string usage, ConsoleCommandCallback callback)
		{
			this.name = name;
			this.description = description;
			this.usage = usage;
			this.callback = callback;
		}

		public string name { get; private set; }
		public string description { get; private set; }
		public string usage { get; private set; }
		public ConsoleCommandCallback callback { get; private set; }
	}
}
