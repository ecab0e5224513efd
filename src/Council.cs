
/// <summary>
/// Wraps server data for a leader the player may have.
/// </summary>
public class Council : SurvivorBase, ICouncil
{
    
    // Public
    public bool owned;
    public int instanceId;
    public FullBodyPortrait fullBodyPortrait;
    public string storyObjectiveChain;

    // Public
    public Council()
    {
    }

    #region SurvivorBase state property overrides
    /// <summary>
    /// True only when rarity equals the fixed maximum from CouncilFormulae; the check is equality,
    /// not greater-or-equal.
    /// </summary>
    public override bool AtMaxRarity { get { return rarity == CouncilFormulae.council_max_rarity; } }

    /// <summary>
    /// The level cap comes from the current Character's council management data and is fetched
    /// again on every read.
    /// </summary>
    public override bool AtMaxLevel { get { return Level == Character.Instance.BuildingManager.CouncilManagement().CouncilMaxLevel();} }

    /// <summary>
    /// Leaders are never reported as wounded.
    /// </summary>
    public override bool Wounded { get { return false; } }
    #endregion SurvivorBase state property overrides

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
        s.Serialize ("owned", ref owned);
        s.Serialize ("instance_id", ref instanceId);
        s.Serialize ("full_body_portrait", ref fullBodyPortrait);
        s.Serialize ("story_objective_chain", ref storyObjectiveChain);
        // Changed is dispatched at the end of every Serialize, after base and own fields are read,
        // so listeners hear about each load.
        DispatchEvent (Changed);
    }
    # endregion JsonSerializable.ISerializable implementation

    /// <summary>
    /// Sends a message to the server to acquire/level up to the next level of a leader
    /// </summary>
	    public bool Acquire (NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
	    {
				// Only a level-0 leader sends the acquire request, and the callbacks run on the
				// server reply. At any other level nothing is sent, the UI lock is cleared and
				// false is returned.
				if (Level == 0)
				{
				    global::SurvivorMessages.AcquireCouncil(id, success, error);
				    return true;
				}
                else
                {
                    UIMgr.Instance.IsUILocked = false;
                    return false;
                }
	    }

    #region Manual matches implementation
    public override bool ManualMatches(ManualArchetype candidate)
    {
        // A manual belongs to this leader when its council field equals the leader's id.
        return candidate.council == id;
    }
    #endregion Manual matches implementation

    #region SurvivorBase.ISurvivorBase overrides
    public override bool IsReadyToPromote
    {
        // Promotion is ready whenever at least one talent option exists.
        get { return talentOptions.Length > 0; }
    }

    public override bool WillIncreaseRarity
    {
        get { return false; }
    }
    #endregion SurvivorBase.ISurvivorBase overrides

    #region ICouncil implementation
    public bool Owned()
    {
        return owned;
    }
    
    public bool CanLevelUpOrClaim()
    {
        // Owned leaders report false. Otherwise the manual balance must reach NextPromotionCost: a
        // balance of 40 against a cost of 50 gives false.
        if (owned)
            return false;
		// MakeBalance may return null, which also yields false.
		var balance = ManualArchetype.MakeBalance ();
		if (balance == null)
			return false;
		
		return balance.Amount >= NextPromotionCost.Amount;
    }

    #endregion ICouncil implementation

    public ImageRef FullBodyPortrait()
    {
        return fullBodyPortrait.imageRef;
    }

    /// A leader has special story chains associated to them.
	public bool HasCouncilStoryChain () {
        // The chain counts as present only when the Character can resolve the storyObjectiveChain
        // symbol.
        return Character.Instance.ObjectiveChainForSymbol (storyObjectiveChain) != null;
    }

	public bool IsCouncilStoryChainComplete () {
        // HasCouncilStoryChain is checked first, so CouncilStory is not dereferenced when the
        // lookup gives null.
        return (HasCouncilStoryChain() && CouncilStory.IsComplete());
    }

    /// <summary>
    /// Resolved again on each access and may be null.
    /// </summary>
    public IStory CouncilStory { get { return Character.Instance.ObjectiveChainForSymbol(storyObjectiveChain); } }


}
