/// <summary>
/// Static senders for threat refreshes: a GET of threat for all threats, or of threat/ followed by
/// the id for one, each with the given callbacks.
/// </summary>
public static class ThreatMessages
{
    public static void RefreshAll(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Get("threat").OnSuccess(success).OnError(error).Send();
    }
    
    public static void Refresh(int id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Get(string.Format("threat/{0}", id)).OnSuccess(success).OnError(error).Send();
    }
}
