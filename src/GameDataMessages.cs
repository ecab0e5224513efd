/// <summary>
/// Asks the server for game data with a GET; both callbacks are optional and default to null.
/// </summary>
public static class GameDataMessages
{
	public static void Index(NetMsg.CallbackDelegate success = null, NetMsg.CallbackDelegate error = null) {
		NetMsg.Get ("game_data", success, error);
	}
}
