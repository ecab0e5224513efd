// Stand-in for Trilleon's Q: the entry point tests reach the driver, the assertions, the helpers and the game's master through.
namespace TrilleonAutomation
{
	public static class Q
	{
		public static readonly Driver driver = new Driver();
		public static readonly Assertions assert = new Assertions();
		public static readonly Helpers help = new Helpers();

		public static GameMaster game
		{
			get { return AutomationMaster.GameMaster; }
		}
	}
}
