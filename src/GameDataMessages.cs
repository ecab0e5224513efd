public static class GameDataMessages
{
	public static void Index(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		// Fetches game data with no parameters.
		NetMsg.Get ("game_data", success, error);
	}
}
