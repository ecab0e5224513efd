/// <summary>
/// Posts objective requests with the caller's callbacks: one claims the reward for the chain given
/// by chainId, the other fetches the status of objective chains.
/// </summary>
public static class ObjectiveMessages
{
	public static void ClaimRewardForObjective(int chainId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Post("objective/claim_reward_for_objective")
			.OnSuccess(success)
			.OnError(error)
			.Param("chain_id", chainId)
			.Send();
	}

	public static void GetObjectiveChainStatus(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	{
		NetMsg.Post("objective/get_objective_chain_status")
			.OnSuccess(success)
			.OnError(error)
			.Send();
	}
}
