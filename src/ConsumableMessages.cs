/// <summary>
/// Sends requests to consumable/use_consumable. A shared builder sets the symbol, amount and
/// callbacks, and each public method adds its own target, such as a raiding party, a timer or map
/// coordinates, before sending. Teleports and plain use always send an amount of 1.
/// </summary>
public static class ConsumableMessages
{
	/// <summary>
	/// Returns the builder without sending it so callers can add parameters first; the caller must
	/// call Send, or no request goes out.
	/// </summary>
	public static NetMsg.Builder GetUseConsumableBuilder(string symbol, int amount, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Builder builder = NetMsg.Post ("consumable/use_consumable")
			.OnSuccess (success)
			.OnError (error)
			.Param ("symbol", symbol)
			.Param ("amount", amount);

		return builder;
	}
	
	public static void UseConsumeableOnRaidingParty(string symbol, int amount, int raidingPartyID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		GetUseConsumableBuilder(symbol, amount, success, error)
			.Param("raiding_party_id", raidingPartyID)
			.Send();
	}

	public static void UseSpeedupOnTimer(string symbol, int amount, int timerID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		GetUseConsumableBuilder(symbol, amount, success, error)
			.Param("timer_id", timerID)
			.Send();
	}

	public static void UseRandomTeleport(string symbol, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		GetUseConsumableBuilder(symbol, 1, success, error).Send();
	}

    public static void UsePlacementTeleport(string symbol, int x, int y, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        GetUseConsumableBuilder(symbol, 1, success, error)
            .Param("x", x)
            .Param("y", y)
            .Send();
    }

	public static void UseConsumable(string symbol, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		GetUseConsumableBuilder(symbol, 1, success, error).Send();
	}
}
