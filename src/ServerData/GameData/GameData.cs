/*
 * Holds game-wide configuration received as a game_data net message: resources, building
 * descriptions, missions, infested caches, wellness and builder costs, and landmarks. Instance
 * fetches one shared object lazily from the net message registry. Serialize fills every field in
 * one pass, rebuilds the avatar data and raises Loaded only on the first pass. The nested cost
 * classes turn serialized per-level tables into ICommerceCost arrays, resolving resource ids
 * against this shared instance's resources array.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using ServerData.Buildings;

/// <summary>
/// Registers the class under the same message name that InitInstance passes to the lookup.
/// </summary>
[NetMsg.NetMsgRegister("game_data")]
public class GameData : NetMsg.RootObject, JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
{
    
    // Public
    public int id;
    /// <summary>
    /// Read before InitAvatarDatas runs, which builds one AvatarData per index.
    /// </summary>
    public int characterAvatarCount;
    /// <summary>
    /// Searched linearly by both GetResource overloads and by the lazy Resource properties of the
    /// cost classes.
    /// </summary>
    public ResourceDescription[] resources;
	public ServerData.AvatarData[] avatarDatas;
    public List<BuildingDesc> buildingDescs = new List<BuildingDesc>();
	public WellnessConfig wellnessConfig;
    public BuilderConfig builderConfig;

	/// <summary>
	/// Created up front because Serialize calls landmarks.Serialize directly, which needs a
	/// non-null field.
	/// </summary>
	public ServerData.Landmark.Landmarks landmarks = new ServerData.Landmark.Landmarks();

    // Mission
    public List<ServerData.GameData.MissionDescription> Missions = new List<ServerData.GameData.MissionDescription>();
    public List<ServerData.GameData.InfestedCacheDescription> InfestedCaches = new List<ServerData.GameData.InfestedCacheDescription>();

    // Public
    public GameData()
    {
    }
                
    #region JsonSerializable.ISerializeIdentifiable implementation
    public long SerializationID { get { return id; } }
    #endregion JsonSerializable.ISerializeIdentifiable implementation

    private static GameData sInstance = null;

		public event Action<GameData> Loaded;

		/// <summary>
		/// Becomes true on the first Serialize and is not reset by any code here. It drives the
		/// one-time Loaded event.
		/// </summary>
		public bool Serialized { get; private set; }

    public static GameData Instance
    {
		    get {
		        // If the registry has no instance yet, the getter returns null and the next access
		        // tries again.
		        if (sInstance == null) {
		            InitInstance ();
		        }
		        return sInstance;
		    }
    }

    public static void InitInstance()
    {
		    if (sInstance == null) {
		        sInstance = NetMsg.GetFirstAvailableInstance<GameData> ("game_data");
		    }
    }

    # region JsonSerializable.ISerializable implementation
    public void Serialize (JsonSerializable.IStreamSerializer s)
    {
			// Captured before Serialized is set, so the first pass can tell that it is the first.
			bool wasInvalidated = !Serialized;
			Serialized = true;
			
        s.Serialize ("id", ref id);
        s.Serialize ("character_avatar_count", ref characterAvatarCount);
        s.SerializeArray ("resources", ref resources);
        s.SerializeList ("building_descs", ref buildingDescs);
        s.SerializeList ("missions", ref Missions);
        s.SerializeList ("infested_caches", ref InfestedCaches);
        s.Serialize ("wellness_config", ref wellnessConfig);
        s.Serialize ("builder_config", ref builderConfig);

        // Landmarks are handed the same serializer directly rather than being read under a key of
        // their own.
        landmarks.Serialize (s);

        // Rebuilt after every Serialize, replacing the previous array, so it matches the count
        // just read.
        InitAvatarDatas();

			// Later updates refill the fields but do not raise Loaded again.
			if (wasInvalidated)
				DispatchEvent(Loaded);
    }
    # endregion JsonSerializable.ISerializable implementation

		private void DispatchEvent(Action<GameData> action)
		{
			if (action != null)
				action(this);
		}

    /// <summary>
    /// Wellness cost tables, one for experience points and one for health.
    /// </summary>
    public class WellnessConfig : JsonSerializable.ISerializable
    {
        public WellnessCosts xp;
        public WellnessCosts health;

        public WellnessConfig()
        {
        }

        public void Serialize (JsonSerializable.IStreamSerializer s)
        {
            s.Serialize ("xp", ref xp);
            s.Serialize ("health", ref health);
        }

        /// <summary>
        /// Shared empty result for unmatched point types; every such call gets the same zero-length
        /// array.
        /// </summary>
        ServerData.Commerce.ICommerceCost[] NullCosts = new ServerData.Commerce.ICommerceCost[0];
        public ServerData.Commerce.ICommerceCost[] CostsFor(ServerData.Buildings.WellnessPointsType wellnessPointsType, SurvivorBase troop, int amount)
        {
            switch (wellnessPointsType)
            {
                case ServerData.Buildings.WellnessPointsType.Xp:
                    // Delegates to the matching table. That table must be non-null, or the call
                    // throws NullReferenceException.
                    return xp.CostsFor(troop, amount);
                case ServerData.Buildings.WellnessPointsType.Health:
                    return health.CostsFor(troop, amount);
                default:
                    return NullCosts;
            }
        }

    }

    /// <summary>
    /// Wellness costs for one point type, with separate tables for survivors and for leaders.
    /// </summary>
    public class WellnessCosts : JsonSerializable.ISerializable
    {
        /// <summary>
        /// flat keeps the table amounts as they are. per_point multiplies each amount by the
        /// requested point count in CopyAndAdjustLevel.
        /// </summary>
        public enum Type
        {
            flat,
            per_point
        }
        public WellnessCosts.Type type;
        public TroopCosts survivors;
        public TroopCosts council;

        public WellnessCosts()
        {
        }

        public void Serialize (JsonSerializable.IStreamSerializer s)
        {
            s.SerializeEnum("type", ref type);
            s.Serialize ("survivors", ref survivors);
            s.Serialize ("council", ref council);
        }

        ServerData.Commerce.ICommerceCost[] NullCosts = new ServerData.Commerce.ICommerceCost[0];
        public ServerData.Commerce.ICommerceCost[] CostsFor(SurvivorBase troop, int amount)
        {
            TroopCosts costs = null;
            // When troop.Council is true the council table is used, otherwise the survivors table.
            // A null table gives the empty result.
            if (troop.Council)
            {
                costs = council;
            }
            else
            {
                costs = survivors;
            }

            if (costs != null)
            {
                // Takes the first entry whose level equals the troop's current Level exactly. No
                // match returns the empty array.
                for (int i = 0; i < costs.levels.Length; ++i)
                {
                    if (costs.levels[i].level == troop.Level)
                    {
                        return CopyAndAdjustLevel(costs.levels[i].costs, amount);
                    }
                }
            }

            return NullCosts;
        }

        private ServerData.Commerce.ICommerceCost[] CopyAndAdjustLevel(ResourceCost[] costs, int amount)
        {
            var result = new ServerData.Commerce.ICommerceCost[costs.Length];

            for (int i = 0; i < costs.Length; ++i)
            {
                // MakeCost builds a new CommerceCost each time, so the multiplication below leaves
                // the table's own amount untouched.
                result[i] = costs[i].MakeCost();
                // Example: a per_point cost of 5 for 20 points becomes 100, while under flat it
                // stays 5.
                if (type == Type.per_point)
                    result[i].Amount *= amount;
            }

            return result;
        }

    }

    public class TroopCosts : JsonSerializable.ISerializable
    {
        /// <summary>
        /// One entry per troop level, matched in WellnessCosts.CostsFor against the troop's Level.
        /// </summary>
        public TroopCost[] levels;

        public TroopCosts()
        {
        }

        public void Serialize (JsonSerializable.IStreamSerializer s)
        {
            s.SerializeArray ("levels", ref levels);
        }
    }
    
    public class TroopCost : JsonSerializable.ISerializable
    {
        public int level;
        public ResourceCost[] costs;

        public TroopCost ()
        {
        }
        
        public void Serialize (JsonSerializable.IStreamSerializer s)
        {
            s.Serialize ("level", ref level);
            s.SerializeArray ("costs", ref costs);
        }
    }

    /// <summary>
    /// One resource amount from the wellness tables. It is resolved against GameData and turned
    /// into an ICommerceCost by MakeCost.
    /// </summary>
    public class ResourceCost : JsonSerializable.ISerializable
    {
        public int amount;
        private int _resourceId;
        private ResourceDescription _resource;

        public ResourceCost()
        {
        }

        public ResourceDescription Resource
        {
            get
            {
                // The id is looked up in the shared GameData. An unknown id leaves the field null,
                // so the lookup repeats on later reads.
                if (_resource == null)
                {
                    GameData.Instance.GetResource(_resourceId, ref _resource);
                }
                return _resource;
            }
        }

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize ("resource", ref _resourceId);
            s.Serialize ("amount", ref amount);
        }

        public ServerData.Commerce.ICommerceCost MakeCost()
        {
            // Passes the resolved resource, which is null if the id was not found.
            return new ServerData.Commerce.CommerceCost (Resource, amount);
        }
    }

    /// <summary>
    /// Builder rent settings; turns a duration into a count of rent intervals and the ammo they
    /// cost.
    /// </summary>
    public class BuilderConfig : JsonSerializable.ISerializable
    {
        /// <summary>
        /// Length of one rent interval, in the seconds unit that IntervalsNeededForTime divides by.
        /// </summary>
        public int builderRentInterval;
        public int builderRentIntervalCost;

        public BuilderConfig()
        {
        }

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize ("builder_rent_interval", ref builderRentInterval);
            s.Serialize ("builder_rent_interval_cost", ref builderRentIntervalCost);
        }

        public int IntervalsNeededForTime(int timeInSeconds)
        {
            // Partial intervals count as whole ones. For example, 5000 seconds over a 3600-second
            // interval is about 1.39, rounded up to 2.
            return Mathf.CeilToInt ((float)timeInSeconds / builderRentInterval);
        }

        public int GetAmmoAmountNeededForTime(int timeInSeconds)
        {
            // Continuing the example, 2 intervals at a cost of 50 each need 100 ammo.
            return IntervalsNeededForTime (timeInSeconds) * builderRentIntervalCost;
        }

        public ServerData.Commerce.ICommerceCost GetAmmoCostForTime(int timeInSeconds)
        {
            int amount = GetAmmoAmountNeededForTime (timeInSeconds);
            // The ammo resource is found by type on every call; without one, the cost carries a
            // null item.
            return new ServerData.Commerce.CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Ammo), amount);
        }

        public ServerData.Commerce.ICommerceCost GetAmmoCostForDefaultRentTimeInterval()
        {
            // Passing the interval itself gives exactly one interval, so the amount equals
            // builderRentIntervalCost.
            int amount = GetAmmoAmountNeededForTime (builderRentInterval);
            return new ServerData.Commerce.CommerceCost(GameData.Instance.GetResource(ResourceDescription.Type.Ammo), amount);
        }
    }

    public ResourceDescription GetResource (ResourceDescription.Type type)
    {
        // Array.Find returns the first resource of that type, or null when none matches.
        return Array.Find (resources, (r) => {
            return r.type == type;
        });
    }

    /// <summary>
    /// Linear search by id. On a miss it returns false and leaves the caller's variable unchanged.
    /// </summary>
    public bool GetResource (int id, ref ResourceDescription resource)
    {
    	for (int i = 0; i < resources.Length; ++i) {
    		if (resources[i].id == id) {
    			resource = resources [i];
    			return true;
    		}
    	}

    	return false;
    }

    public static ResourceDescription Ammo {
        get {
            return Instance.GetResource (ResourceDescription.Type.Ammo);
        }
    }

    /// <summary>
    /// Linear search over Missions; returns null when no description has that id.
    /// </summary>
    public ServerData.GameData.MissionDescription GetMissionDescription(int id)
       {
           for (int i = 0; i < Missions.Count; i++)
           {
               var mission = Missions[i];
               if (mission.Id == id)
                   return mission;
           }
           return null;
       }

    /// <summary>
    /// Same linear search over InfestedCaches, returning null on a miss.
    /// </summary>
    public ServerData.GameData.InfestedCacheDescription GetInfestedCacheDescription(int id)
    {
        for (int i = 0; i < InfestedCaches.Count; i++)
        {
            var cache = InfestedCaches[i];
            if (cache.Id == id)
                return cache;
        }
        return null;
    }
    
    /// <summary>
    /// These building lookups delegate to Character.Instance rather than reading buildingDescs.
    /// </summary>
    public int BuildingDescID(string symbol)
    {
        return Character.Instance.BuildingDescID(symbol);
    }
    
    public BuildingDesc BuildingDescForID(int descID)
    {
        return Character.Instance.BuildingDescForID(descID);
    }
    
    public BuildingDesc BuildingDescForSymbol(string symbol)
    {
        return Character.Instance.BuildingDescForSymbol(symbol);
    }

    private void InitAvatarDatas ()
    {
        // A negative count makes the allocation throw OverflowException, and zero gives an empty
        // array.
        avatarDatas = new ServerData.AvatarData[characterAvatarCount];
        for (int i = 0; i < characterAvatarCount; ++i) {
            avatarDatas[i] = new ServerData.AvatarData(i);
        }
    }
}

namespace ServerData.GameData
{
    /// <summary>
    /// Challenge requirements read from the reqs list, each pairing a SurvivorBase stat with a
    /// required amount.
    /// </summary>
    public class ChallengeDescription : JsonSerializable.ISerializable
    {
        // Public
        public List<ChallengeRequirement> Requirements = new List<ChallengeRequirement>();

        // Public
        public ChallengeDescription()
        {
        }

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.SerializeList("reqs", ref Requirements);
        }

        public class ChallengeRequirement : JsonSerializable.ISerializable
        {
            // Public
            public SurvivorBase.Stat Stat;
            public int Amount;

            // Public
            public ChallengeRequirement()
            {
            }

            public void Serialize(JsonSerializable.IStreamSerializer s)
            {
                s.SerializeEnum("stat", ref Stat);
                s.Serialize("amount", ref Amount);
            }
        }
    }

    /// <summary>
    /// Infested cache data with id, symbol, texts, level, scavenge time and rewards, found by id
    /// through GetInfestedCacheDescription.
    /// </summary>
    public class InfestedCacheDescription : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
    {
        public int Id;
        public string Symbol;

        public string Name;
        public string Description;

        public int Level;
        public int ScavengeTime;

        public List<Reward> Rewards = new List<Reward>();

        public InfestedCacheDescription()
        {
        }

        #region JsonSerializable.ISerializeIdentifiable implementation
        public long SerializationID { get { return Id; } }
        #endregion JsonSerializable.ISerializeIdentifiable implementation

        # region JsonSerializable.ISerializable implementation
        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("id", ref Id);
            s.Serialize("name", ref Name);
            s.Serialize("description", ref Description);
            s.Serialize("symbol", ref Symbol);
            s.Serialize("level", ref Level);
            s.Serialize("scavenge_time", ref ScavengeTime);
            s.SerializeList ("rewards", ref Rewards);
        }
        # endregion JsonSerializable.ISerializable implementation
    }

    /// <summary>
    /// Mission data with type, texts, stamina cost amount, challenge and rewards, found by Id
    /// through GetMissionDescription.
    /// </summary>
    public class MissionDescription : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
    {
        public int Id;
        public ServerData.Map.Nodes.MissionType Mission;

        public string Name;
        public string Description;

        public int StaminaCostAmount;

        public ChallengeDescription Challenge;

        public List<Reward> Rewards = new List<Reward>();

        private ServerData.Commerce.ICommerceCost _staminaCost;

        public MissionDescription()
        {
        }

        #region JsonSerializable.ISerializeIdentifiable implementation
        public long SerializationID { get { return Id; } }
        #endregion JsonSerializable.ISerializeIdentifiable implementation

        #region JsonSerializable.ISerializable implementation
        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("id", ref Id);
            s.SerializeEnum("type", ref Mission);
            s.Serialize("name", ref Name);
            s.Serialize("description", ref Description);
            s.Serialize("stamina_cost", ref StaminaCostAmount);
            s.Serialize("challenge", ref Challenge);
            s.SerializeList ("rewards", ref Rewards);
        }
        #endregion JsonSerializable.ISerializable implementation

        public ServerData.Commerce.ICommerceCost StaminaCost
        {
            get
            {
                // Built once, on first read, from the Mission_Stamina resource and
                // StaminaCostAmount. A later Serialize that changes StaminaCostAmount does not
                // refresh it.
                _staminaCost = _staminaCost ?? global::GameData.Instance.GetResource(ResourceDescription.Type.Mission_Stamina).MakeCost(StaminaCostAmount);
                return _staminaCost;
            }
        }
    }

}
