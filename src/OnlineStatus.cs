/*
 * Carries a player's online flag and last-seen value from the "online" and "lastSeen" keys.
 */
using static JsonSerializable;

[System.Serializable]
public class OnlineStatus : ISerializable
{
	public bool isOnline = false;
	public long lastSeen = -1;

	public void Serialize(IStreamSerializer s)
	{
		s.Serialize("lastSeen", ref lastSeen);
		s.Serialize("online", ref isOnline);
	}
}
