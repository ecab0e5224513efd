/*
 * Holds the player's character as a lazily created singleton, filled from server "character"
 * messages through Serialize. Its state spans survivors, council, raiding parties, threats,
 * builders, timers, building descriptions, resources, inventory and mission data. Serialize turns
 * each section whose serializer call returns true into the matching C# event through
 * DispatchEvent. Resource, inventory and building manager changes reach events through handlers
 * wired in InitInstance. When timers update, TimersChanged is raised and an in-game notification
 * is scheduled for just after the next incomplete timer ends; that notification raises the event
 * again and schedules the following one. The remaining methods are lookups and affordability
 * checks used by buildings, commerce and UI code.
 */
using static NetMsg;
using AlvaTra;
using ServerData.Commerce;
using ServerData.Items;
using ServerData.Inventory;
using ServerData.Buildings;
using ServerData.Map.Characters;
using ServerData.Map.Nodes;
using ServerData.MissionProgresses;
using ServerData.ResourceStockpile;
using UnityEngine;
using System.Collections.Generic;
using System;

[NetMsgRegister("character")]
public class Character : RootObject, JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
{
	/// <summary>
	/// Key under which the timer-completion notification is scheduled.
	/// </summary>
	public static readonly string TIMER_COMPLETION_CHANGE_NOTE = "TWD_INTERNAL.TIMER.COMPLETION_CHANGE";

	public int						id;
	public string					displayName;
	public bool						isUsingDefaultName;

	public int						avatar;
	public ImageRef					avatarImageRef;

	public FlagData					FlagData;

	public int						level;

	public WorldTile				worldTile;

	public BaseNodeProtectable		baseNodeProtectable;

	[HideInInspector]
	public Vector2					navOffset;

	public int						power;

	public List<SurvivorBase>		survivors;

	public List<SurvivorBase>		council;

	public List<RaidingParty>		raidingParties;

	public List<RaidingPartyPublic> threats;

	public List<Builder>			builders;

	public List<ObjectiveChain>		objectiveChains;

	public List<CharacterBuff>		buffs;

	public Survivor[]				unassignedSurvivors;

	public List<Timer>				timers;

	public int						freeTimerSpeedupSeconds;

	public Dictionary<string, string> RaidCheatOptions;

	public List<BuildingDesc>		buildingDescs = new List<BuildingDesc>();

	public List<RecruitSearchTier>	recruitSearchTiers = new List<RecruitSearchTier>();

	public ServerData.Fortifications			   fortifications = new ServerData.Fortifications();

	public ServerData.ResourceStockpile.ResourceStockpile Resources = new ServerData.ResourceStockpile.ResourceStockpile();

	public MissionStamina							  MissionStamina = new MissionStamina();

	public ServerData.Inventory.Inventory   ItemInventory      = new ServerData.Inventory.Inventory();

	public BuildingManager						  BuildingManager = new BuildingManager();

	public ServerData.MissionProgresses.MissionProgresses MissionProgresses = new ServerData.MissionProgresses.MissionProgresses();

	public ScoutReport					aScoutReport;

	public long SerializationID {
		get {
			return this.id;
		}
	}

	private bool _godmode;
	public bool GodMode
	{
		// True only when the account has admin rights and the flag is set; the setter stores the
		// flag regardless of admin status.
		get { return Account.Instance.HasAdmin() && _godmode; }
		set { _godmode = value; }
	}


	static private Character sInstance;
	static public Character Instance
	{
		get
		{
			// The first read creates the instance through InitInstance.
			if (sInstance == null) InitInstance();
			return sInstance;
		}
	}

	/// <summary>
	/// Takes the first registered "character" instance from NetMsg and subscribes three change
	/// handlers. Later calls do nothing because sInstance is already set, so the handlers are
	/// attached only once.
	/// </summary>
	static public void InitInstance()
	{
		if (sInstance == null)
		{
			sInstance = NetMsg.GetFirstAvailableInstance<Character>("character");
			sInstance.Resources.ResourceChanged += sInstance.OnResourceChanged;
			sInstance.ItemInventory.InventoryChanged += sInstance.OnInventoryChanged;
			sInstance.BuildingManager.BuildingManagerUpdated += sInstance.OnBuildingsChanged;
		}
	}

	/// <summary>
	/// Ignores which resource changed and its value; any change raises the single ResourcesChanged
	/// event.
	/// </summary>
	private void OnResourceChanged(ResourceDescription.Type resourceType, int newValue) {
		DispatchEvent(ResourcesChanged);
	}

	private void OnInventoryChanged(IInventory Inventory)
	{
		DispatchEvent(ItemsChanged);
	}

	private void OnBuildingsChanged(IBuildingManager buildingManager) {
		DispatchEvent(BuildingsChanged);
	}

	public int RvLevel
	{
		get { return this.level; }
	}

	#region Event Handling
		public event System.Action<WorldTile>	CharacterLocationChanged;
		public event System.Action				BaseNodeProtectableChanged;
		public event System.Action				RaidingPartiesChanged;
		public event System.Action				ResourcesChanged;
		public event System.Action				MissionStaminaChanged;
		public event System.Action				SurvivorsChanged;
		public event System.Action				CouncilChanged;
		public event System.Action				ThreatsChanged;
		public event System.Action				BuildingsChanged;
		public event System.Action				BuildersChanged;
		public event System.Action				PowerChanged;
		public event System.Action				TimersChanged;
		public event System.Action				AvatarChanged;
		public event System.Action				ObjectiveChainsChanged;
		public event System.Action				ScoutReportChanged;
		public event System.Action				ItemsChanged;
		public event System.Action				CharacterBuffsChanged;
	#endregion

	/// <summary>
	/// Each section raises its event only when its serializer call returns true. id, display name,
	/// default-name flag, flag data, level, fortifications, building descriptions, recruit tiers
	/// and free speedup seconds update without an event. Resources, ItemInventory, BuildingManager
	/// and MissionProgresses read their own sections from the same stream.
	/// </summary>
	public void Serialize(JsonSerializable.IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("display_name", ref displayName);
		s.Serialize("using_default_name", ref isUsingDefaultName);
		if (s.Serialize("avatar", ref avatar))
		{
			UpdateAvatarImageRef();
			DispatchEvent(AvatarChanged);
		}
		s.Serialize("flag_data", ref FlagData);
		s.Serialize("level", ref level);
		// The tile is read inline, and the location event receives the new tile directly.
		if (s.SerializeInline ("tile", ref worldTile)) {
			Debug.Log ("Character.Serialize location changed");
			if (CharacterLocationChanged != null) CharacterLocationChanged(worldTile);
		}
		if (s.Serialize ("base_node_protectable", ref baseNodeProtectable)) {
			DispatchEvent (BaseNodeProtectableChanged);
		}
		s.Serialize ("fortifications", ref fortifications);
		if (s.Serialize("power", ref power)) {
			DispatchEvent (PowerChanged);
		}
		if (s.SerializePolymorphicList("survivors", ref survivors, SurvivorBase.Factory)) {
			DispatchEvent (SurvivorsChanged);
		}
		if (s.SerializePolymorphicList("council", ref council, SurvivorBase.Factory)) {
			DispatchEvent (CouncilChanged);
		}
		if (s.SerializeList ("raiding_parties", ref raidingParties)) {
			DispatchEvent (RaidingPartiesChanged);
		}
		if (s.SerializeList ("buffs", ref buffs)) {
			DispatchEvent (CharacterBuffsChanged);
		}
		if (s.SerializeList ("objective_chains", ref objectiveChains)) {
			DispatchEvent (ObjectiveChainsChanged);
		}
		if (s.SerializeList ("threats", ref threats)) {
			DispatchEvent (ThreatsChanged);
		}

		if (s.SerializeList ("timers", ref timers)) {
			// Raises TimersChanged right away and schedules a notification for the next timer to
			// finish.
			SetupNextTimerCompletionChanged(true);
		}

		s.SerializeList ("building_descs", ref buildingDescs);
		// The building manager reads its own buildings from the same stream and signals through
		// OnBuildingsChanged.
		BuildingManager.SerializeInto(s);

		if (s.SerializeList ("builders", ref builders)) {
			DispatchEvent (BuildersChanged);
		}

		this.Resources.Serialize(s);

		if (s.Serialize("mission_stamina", ref MissionStamina))
		{
			DispatchEvent(MissionStaminaChanged);
		}

		ItemInventory.Serialize(s);
		s.SerializeList("recruit_tiers", ref recruitSearchTiers);

		s.Serialize("free_timer_speedup_seconds", ref freeTimerSpeedupSeconds);
		if (s.Serialize("scout_report", ref aScoutReport)) {
			DispatchEvent(ScoutReportChanged);
		}

		MissionProgresses.Serialize(s);
	}

	private void SetupNextTimerCompletionChanged(bool dispatchImmediately = false)
	{
		if (dispatchImmediately) { DispatchEvent(TimersChanged); }

		//A value of zero means there is no expiring timers.
		int timeTillCompletion = NextTimerCompletionOffest() + 1;

		// Adding 1 turns the -1 no-timer result into 0, so nothing is scheduled. Example: the
		// soonest timer has 12.3 seconds left, which rounds up to 13, giving a 14-second delay.
		// The callback raises the event and calls this method again without immediate dispatch,
		// chaining until no incomplete timer remains.
		if (timeTillCompletion > 0)
		{
			var delay = TimeSpan.FromSeconds(timeTillCompletion);
			var notificationManager = SingletonMonoBehaviour<TalreRia.NotificationManager, CreateOnRequest>.instance;
			notificationManager.ScheduleInGameNotification (TIMER_COMPLETION_CHANGE_NOTE, string.Empty, delay,  (string _k, string _m) =>
				{
					DispatchEvent(TimersChanged);
					SetupNextTimerCompletionChanged();
				});
		}

	}

	/// <summary>
	/// Returns -1 when timers is null or none are incomplete. Otherwise it returns the smallest
	/// remaining time among incomplete timers, rounded up; with 5.2 and 3.7 seconds left it returns
	/// 4.
	/// </summary>
	private int NextTimerCompletionOffest()
	{
		int remainingTime = -1;

		if (timers != null)
		{
			for (int i = 0; i < timers.Count; i++)
			{
				if (timers[i].IsIncomplete) 
				{
					if (remainingTime == -1 || timers[i].secondsRemaining.SecondsFromNow < remainingTime)
					{
						remainingTime = Mathf.CeilToInt(timers[i].secondsRemaining.SecondsFromNow);
					}
				}
			}
		}

		return remainingTime;
	}

	/// <summary>
	/// Subtracts the parties currently not available from the raiding party count given by
	/// BuildingManager.RV(); a count of 3 with one party out gives 2.
	/// </summary>
	public int AvailableRaidingPartyCount()
	{
		int active = 0;
		for (int i = 0; i < raidingParties.Count; i++) {
			if (!raidingParties[i].Available) active++;
		}
		return (int) BuildingManager.RV().RaidingPartyCount - active;
	}

	public RaidingParty FindRaidingParty(int id)
	{
		for(int i = 0; i < raidingParties.Count; i++)
		{
			if (raidingParties[i].id == id) return raidingParties[i];
		}
		return null;
	}

	/// <summary>
	/// Invokes an event only when it has subscribers.
	/// </summary>
	private void DispatchEvent(Action action) {
		if (action != null)
			action();
	}

    /// <summary>
    /// Mission stamina lives in its own object; every other type is read from the resource
    /// stockpile.
    /// </summary>
    public int GetResource(ResourceDescription.Type type)
    {
        if (type == ResourceDescription.Type.Mission_Stamina)
            return MissionStamina.Balance;
        return Resources.GetResource(type);
    }

	/// <summary>
	/// Returns the first timer matching both owner type and owner id, or null. It expects timers to
	/// have been serialized already.
	/// </summary>
	public Timer TimerFor(Timer.OwnerType ownerType, int ownerId)
	{
		for (int i = 0; i < timers.Count; ++i)
		{
			if (timers[i].ownerType == ownerType && timers[i].ownerId == ownerId)
			{
				return timers[i];
			}
		}
		return null;
	}

	public SurvivorBase FindSurvivor(int id)
	{
		return survivors.Find((s) => {return s.id == id;});
	}

	public SurvivorBase FindCouncilMember(int id)
	{
		return council.Find((s) => {return s.id == id;});
	}

	/// <summary>
	/// Casts every council entry to Council before reading instanceId, so it expects the council
	/// list to hold only Council objects; the same holds for the other council helpers below.
	/// </summary>
	public SurvivorBase FindCouncilMemberByInstanceId(int id)
	{
		return council.Find((s) => {return (s as Council).instanceId == id;});
	}

	public SurvivorBase FindCouncilMemberByManualArchetype(ManualArchetype manualArchetype)
	{
		for (int i = 0; i < council.Count; i++)
		{
			var s = council[i] as Council;

			if (s.ManualArchetype.id == manualArchetype.id)
				return s;
		}

		return null;
	}

	public IInventoryItem FindItemByArchetypeId(int archetypeId)
	{
		return ItemInventory.FindItemByArchetypeId(archetypeId);
	}

	public IInventoryItem FindItemByArchetype(ItemArchetype archetype)
	{
		return FindItemByArchetypeId(archetype.id);
	}

	public int GetItemQuantity(ItemArchetype archetype)
	{
		return ItemInventory.GetItemQuantity(archetype);
	}

	public int GetItemQuantity(int archetypeId)
	{
		return ItemInventory.GetItemQuantity(archetypeId);
	}
		
	public IList<ServerData.Items.IInventoryItem> GetItems(ItemType type)
	{
		return ItemInventory.GetItemsByType(type);
	}

	public IList<SurvivorBase> RaidableSurvivors()
	{
		List<SurvivorBase> results = new List<SurvivorBase>();

		for(int i = 0; i < survivors.Count; i++)
		{
			var survivor = survivors[i];
			if (survivor.Available && !survivor.IsCriticallyWounded)
			{
				results.Add(survivor);
			}
		}

		return results;
	}

	public IList<SurvivorBase> RaidableCouncil()
	{
		List<SurvivorBase> results = new List<SurvivorBase>();

		for (int i = 0; i < council.Count; i++)
		{
			var survivor = council[i] as Council;
			if (survivor.owned && survivor.Available)
			{
				results.Add(survivor);
			}
		}

		return results;
	}

	public IList<SurvivorBase> OwnedCouncil()
	{
		List<SurvivorBase> results = new List<SurvivorBase>();

		for (int i = 0; i < council.Count; i++)
		{
			var survivor = council[i] as Council;
			if (survivor.owned)
			{
				results.Add(survivor);
			}
		}

		return results;
	}

	/// <summary>
	/// Prefers the first threat whose target tile is a character node according to NodeDataManager.
	/// If none is found it falls back to the first threat, and it returns null only when there are
	/// no threats.
	/// </summary>
	public RaidingPartyPublic FindMostRelevantThreat()
	{
		if(threats == null || threats.Count == 0)
		{
			return null;
		}

		RaidingPartyPublic result = null;
		for(int i = 0; i < threats.Count; i++)
		{
			ServerData.Map.Nodes.INodeData node = SingletonMonoBehaviour<NodeDataManager, DontCreateOnRequest>.instance.GetNode(threats[i].TargetTile);
			if(node != null && node.NodeType == ServerData.Map.Nodes.NodeType.Character)
			{
				result = threats[i];
				break;
			}
		}

		return result ?? threats[0];
	}

	/// <summary>
	/// Removes only the first threat with that id and raises ThreatsChanged; when nothing matches,
	/// no event fires.
	/// </summary>
	public void RemoveThreat(int id)
	{
		if(threats == null || threats.Count == 0)
		{
			return;
		}

		for(int i = 0; i < threats.Count; i++)
		{
			if(threats[i].id == id)
			{
				threats.RemoveAt(i);
				DispatchEvent(ThreatsChanged);
				break;
			}
		}
	}

	public ICommerceCost MakeBalance(ItemArchetype archetype)
	{
		return new CharacterCommerceBalance(this, archetype);
	}

	public ICommerceCost MakeBalance(ResourceDescription.Type resource)
	{
		return new CharacterCommerceBalance(this, GameData.Instance.GetResource(resource));
	}

	public ICommerceCost MakeBalance(ResourceDescription resource)
	{
		return new CharacterCommerceBalance(this, resource);
	}

	public int GetItemQuantity(ICommerceItem item)
	{
		// Items are counted through the inventory, and resources by type through GetResource, so
		// stamina is routed correctly. Anything else counts as 0.
		IItem itemArchetype = item as IItem;
		if (itemArchetype != null)
			return this.ItemInventory.GetItemQuantity(itemArchetype);

		ResourceDescription resource = item as ResourceDescription;
		if (resource != null)
			return this.GetResource(resource.type);

		return 0;
	}

	/// <summary>
	/// A null cost counts as 0. Item costs read the quantity from the inventory, or 0 when the item
	/// is absent; resource costs go through GetResource, and other kinds of cost give 0.
	/// </summary>
	public int GetResourcesForCost(ICommerceCost cost)
	{
		if (cost == null) return 0;

		ItemArchetype archetype = cost.Item as ItemArchetype;

		if (archetype != null)
		{
			IInventoryItem item = FindItemByArchetype(archetype);
			return (item != null) ? item.Quantity : 0;
		}

		ResourceDescription resource = cost.Item as ResourceDescription;
		if (resource != null)
		{
			return GetResource(resource.type);
		}

		return 0;
	}

	public bool CanAffordCost(ICommerceCost cost)
	{
		// Expects a non-null cost because Amount is read directly. Example: a cost of 50 against a
		// balance of 40 returns false.
		return (GetResourcesForCost(cost) >= cost.Amount);
	}

	public bool HasFreeBuilder()
	{
		// True as soon as any builder reports it is not busy.
		for (int i = 0; i < builders.Count; i++)
		{
			if (!builders[i].IsBusy())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first idle builder and throws when all are busy, so HasFreeBuilder should be
	/// checked first.
	/// </summary>
	public Builder GetNextFreeBuilder()
	{
		for (int i = 0; i < builders.Count; i++)
		{
			if (!builders[i].IsBusy())
			{
				return builders[i];
			}
		}

		throw new Exception("Could not find a free builder for this character");
	}

	/// <summary>
	/// Returns 0 when no description has that symbol.
	/// </summary>
	public int BuildingDescID(string symbol)
	{
		BuildingDesc desc = BuildingDescForSymbol(symbol);
		if (desc != null) return desc.id;

		return 0;
	}

	public BuildingDesc BuildingDescForID(int descID)
	{
		for (int i = 0; i < buildingDescs.Count; i++)
		{
			if (buildingDescs[i].id == descID) return buildingDescs[i];
		}

		return null;
	}

	public BuildingDesc BuildingDescForSymbol(string symbol)
	{
		for (int i = 0; i < buildingDescs.Count; i++)
		{
			if (buildingDescs[i].symbol == symbol) return buildingDescs[i];
		}

		return null;
	}

	/*!	@brief Search the current character's ObjectiveChain instances and return the first instance who's symbol matches the supplied value.
	 
	 	@param [IN] symbol - The objective chain symbol.
	 
	 	@retval VALUE OBjective chain instance or NULL.
	 */
	public ObjectiveChain ObjectiveChainForSymbol(string symbol) {
		for (int i = 0; i < objectiveChains.Count; i++) {
			if (objectiveChains[i].symbol == symbol) return objectiveChains[i];
		}
		return null;
	}

	/// <summary>
	/// Priority of the active objective in the "main" chain, or 0 when that chain is missing.
	/// </summary>
	public int MainObjectivePriority {
		get {
			ObjectiveChain chain = ObjectiveChainForSymbol ("main");
			if (chain == null)
				return 0;
			return chain.activeObjective.priority;
		}
	}

    ///////////////////
    /// Cosmetic functions

    private void UpdateAvatarImageRef()
    {
        // Rebuilt from the avatar number whenever Serialize reports the avatar field changed, just
        // before AvatarChanged is raised.
        avatarImageRef = new ImageRef("avatar_atlas_" + avatar, "ui_avatar_atlas_info");
    }

	/// <summary>
	/// Sends a status request carrying the ids of all current survivors, with the other two
	/// arguments null.
	/// </summary>
	public void RefreshVulnerableToAttack()
	{
		int[] ids = new int[survivors.Count];
		for (int i = 0; i < survivors.Count; i++) ids[i] = survivors[i].id;
		// Update survivors
		CharacterMessages.Status(ids, null, null);

	}
		
	public void ForceUpdateBuilders()
	{
		// Raises BuildersChanged without any new builder data, so listeners refresh from the
		// current list.
		DispatchEvent(BuildersChanged);
	}
}
