/// <summary>
/// A council survivor. It adds rarity, level, ownership, story chain and acquisition on top of
/// ISurvivorBase.
/// </summary>
public interface ICouncil : ISurvivorBase
{
	/// <summary>
	/// Whether this Council Member is already at their maximum rarity
	/// </summary>
	bool AtMaxRarity { get; }

	/// <summary>
	/// Whether this Council Member is already at their maximum level (rarity controls this, so you can check rarity instead)
	/// </summary>
	bool AtMaxLevel { get; }

	bool Wounded { get; }

	// Whether you've actually interacted with this council yet
	bool Owned();

	/// <summary>
	/// Flags whether we can drop an item/fragment in to level up or claim resources on this council survivor
	/// </summary>
	bool CanLevelUpOrClaim();

	/// <summary>
	/// Its chain state is also queried through HasCouncilStoryChain and
	/// IsCouncilStoryChainComplete.
	/// </summary>
	IStory CouncilStory { get; }

	/// <summary>
	/// Provide a success and error callback delegate.
	/// </summary>
	bool Acquire(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error);

	/// <summary>
	/// Does the given ManualArchetype match this Council Member?
	/// </summary>
	bool ManualMatches(ManualArchetype candidate);

	/// <summary>
	/// Does this Council Member have any Story Chapters?
	/// </summary>
	bool HasCouncilStoryChain();

	/// <summary>
	/// Is this Council Member's Story Chapter Chain Complete?
	/// </summary>
	bool IsCouncilStoryChainComplete();

	/// <summary>
	/// Returns an ImageRef for the full body portrait if there is one for the item, or the regular portrait otherwise
	/// </summary>
	ImageRef FullBodyPortrait();
}
