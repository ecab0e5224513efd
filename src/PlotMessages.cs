/// <summary>
/// Posts plot changes for a building. Mutate sends the building id as "id" along with the plot id
/// and a symbol. Revert sends only the building id and the plot id.
/// </summary>
public static class PlotMessages
{
	public static void Mutate(int buildingID, int plotId, string symbol, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Builder builder = NetMsg.Post("plot/mutate")
			.OnSuccess(success)
			.OnError(error)
			.Param("id", buildingID)
			.Param("plot_id", plotId)
			.Param("symbol", symbol);
		builder.Send();
	}

	public static void Revert(int buildingID, int plotId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		NetMsg.Builder builder = NetMsg.Post("plot/revert")
			.OnSuccess(success)
			.OnError(error)
			.Param("id", buildingID)
			.Param("plot_id", plotId);
		builder.Send();
	}
}
