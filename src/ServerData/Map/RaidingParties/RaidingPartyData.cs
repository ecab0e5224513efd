using static JsonSerializable;
using System.Text;
using ServerData.Map.Characters;
using ServerData.MissionProgresses;
using ServerData.Map.Tiles;
using UnityEngine;
using static VirtualizeScene;

namespace ServerData.Map.RaidingParties
{
    /// <summary>
    /// One party as sent by the server; the setters are private, so fields change only through
    /// Serialize and AfterDelete.
    /// </summary>
    public class RaidingPartyData : IDeletable, ISerializable, ISerializeIdentifiable, IRaidingParty
    {
        private int id;
        private int characterID;

        private RaidingPartyState state;
        private RaidingPartyType type;
        private RaidingPartyPublic.AnimationHint animationHint;

        private Timestamp stateStartTime;
        private Timestamp stateEndTime;
        private WorldTile targetTile;
        private WorldTile sourceTile;

        private int totalLoad = 0;
        private int survivorCount = 0;

        private bool hidden;

        public bool IsDirty { get; set; }

        public int Id
        {
            get { return id; }
            private set { id = value; }
        }

        public int CharacterID
        {
            get { return characterID; }
            private set { characterID = value; }
        }

        /// <summary>
        /// The guild id of the character owning the party, or -1 if the character is not loaded.
        /// </summary>
        public long GuildId
        {
          get
          {
              CharacterData characterData;
              // Only characters currently in ActiveCharacters can be resolved, so an unloaded
              // owner reads as guild -1.
              if (CharacterDataManager.instance.ActiveCharacters.TryGetValue(characterID, out characterData))
              {
                  return characterData.GuildId;
              }
              return -1;
          }
        }

        /// <summary>
        /// What is the state of the raiding party.
        /// </summary>
        public RaidingPartyState State
        {
            get { return state; }
            private set { state = value; }
        }

        /// <summary>
        /// Is this a hostile movement or a supporting one.
        /// </summary>
        public RaidingPartyType Type
        {
            get { return type; }
        }

        /// <summary>
        /// This is the animation hint of the raiding party to specify what animation we should play on the client side.
        /// The clients will look up their local AnimationProfiles and grab the appropriate starting animation.
        /// </summary>
        public RaidingPartyPublic.AnimationHint AnimationHint
        {
          get
          {
            return animationHint;
          }
          private set
          {
            animationHint = value;
          }
        }

        /// <summary>
        /// The time of the current state.
        /// <remarks>Time is UTC time.</remarks>
        /// </summary>
        public Timestamp StateStartTime
        {
            get { return stateStartTime; }
            private set { stateStartTime = value; }
        }

        /// <summary>
        /// The time of the current state for the Raiding Party Object.
        /// <remarks>Time is UTC time.</remarks>
        /// </summary>
        public Timestamp StateEndTime
        {
            get { return stateEndTime; }
            private set { stateEndTime = value; }
        }

        /// <summary>
        /// The target tile of the raiding party.
        /// For movement this is the position where the raiding party is going;
        ///   For Scavenging, this is where they are scavenging.
        /// For returns it should be the base it returns to.
        /// </summary>
        public WorldTile TargetTile
        {
            get { return targetTile; }
            private set { targetTile = value; }
        }

        /// <summary>
        /// The source tile / origin tile of the raiding party.
        /// For Scavengers with quests, this is the place they get assigned from.
        /// Used for rendering paths.
        /// </summary>
        public WorldTile SourceTile
        {
            get { return sourceTile; }
            private set { sourceTile = value; }
        }

        /// <summary>
        /// Total load that the raiding party initially had at the start of the raid.
        /// This is important for calculating the paths the raiding party has to taken and has taken.
        /// You can use this load to determine how many soldiers are coming in a raid.
        /// </summary>
        public int TotalLoad
        {
            get { return totalLoad; }
            private set { totalLoad = value; }
        }

        /// <summary>
        /// How many soldiers are left as survivors in the party.
        /// <remarks> Should not be used to render the exact number of marchers but them combined with the TotalLoad to know how much total health_pct is left in the party.</remarks>
        /// </summary>
        public int SurvivorCount
        {
            get { return survivorCount; }
            private set { survivorCount = value; }
        }

        /// <summary>
        /// Is the party currently active.
        /// </summary>
        public bool IsActive
        {
            // The outbound, scavenging and inbound states count as active; every other state,
            // complete included, is dormant.
            get { return State == RaidingPartyState.outbound || State == RaidingPartyState.scavenging || State == RaidingPartyState.inbound; }
        }

        /// <summary>
        /// Returns if the party is an aggressive one - raiding and scouting parties are aggressive.
        /// </summary>
        public bool IsAggressive
        {
            get { return Type == RaidingPartyType.Raiding || Type == RaidingPartyType.Scouting; }
        }

        public bool IsRaiding
        {
            get { return Type == RaidingPartyType.Raiding; }
        }

        public bool Dormant
        {
            get { return !IsActive; }
        }

        public bool IsOutbound
        {
            get { return State == RaidingPartyState.outbound; }
        }

        public bool IsScavenging
        {
            get { return State == RaidingPartyState.scavenging; }
        }

        public bool IsInbound
        {
            get { return State == RaidingPartyState.inbound; }
        }

        public bool IsMarching
        {
            get
            {
                // A hidden party is never reported as marching, even while it is outbound or
                // inbound.
                return (!hidden) && (IsOutbound || IsInbound);
            }
        }

        public bool IsPlayer
        {
            get { return Character.Instance.id == CharacterID; }
        }

        public bool IsGuildMember
        {
            // Compares against GuildId, which is -1 for an unloaded owner, so such a party is a
            // guild member only if the account's guild id is also -1.
            get { return Account.Instance.guildInfo.guildID == GuildId; }
        }

        public bool IsComplete
        {
            get { return State == RaidingPartyState.complete; }
        }

        public long SerializationID
        {
            get { return Id; }
        }

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("id", ref id);
            s.Serialize("character_id", ref characterID);
            s.SerializeEnum("status", ref state);
            s.SerializeEnum("type", ref type);
            s.SerializeEnum("animation_hint", ref animationHint);
            s.SerializeTimestamp("state_start_at", ref stateStartTime);
            s.SerializeTimestamp("state_end_at", ref stateEndTime);
            s.SerializeInline("target_tile", ref targetTile);
            s.SerializeInline("source_tile", ref sourceTile);
            s.Serialize("total_load", ref totalLoad);
            s.Serialize("survivor_count", ref survivorCount);
            s.Serialize("hidden", ref hidden);
            // Every serialize marks the party dirty; the manager clears the flag once it has
            // handed the party to UpdateRaidingParty.
            IsDirty = true;
        }

        public void AfterDelete()
        {
            // The state is set to complete first so that IsActive is false and the manager removes
            // the party from its tile collection.
            State = RaidingPartyState.complete;
            RaidingPartyManager.instance.DeleteRaidingParty(this);
        }

        public Timestamp NextRelevantTime()
        {
            if (IsActive)
            {
                return StateEndTime;
            }
            // Dormant parties return offset zero, so they have no future time to wait for.
            return Timestamp.FromOffset(0);
        }

        public bool SourceOrTargetInBounds(int left, int bottom, int right, int top)
        {
            IntVector4 bounds = new IntVector4(left, bottom, right, top);
            return SourceOrTargetInBounds(bounds);
        }

        public bool SourceOrTargetInBounds(IntVector4 bounds)
        {
            // Both tiles are tested because a party crossing the bounds is relevant if either end
            // is in view.
            return SourceTile.InBounds(bounds) || TargetTile.InBounds(bounds);
        }

        public bool WithinCell(Region region)
        {
            WorldTile tile;
            RegionVector loc = region.loc;
            tile = new WorldTile(loc);
            // A region cell spans 16 tiles on each axis from its origin tile; for example, origin
            // (32, 48) gives bounds (32, 48, 48, 64).
            IntVector4 bounds = new IntVector4(tile.x, tile.y, tile.x + 16, tile.y + 16);
            return SourceOrTargetInBounds(bounds);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}:", Id);
            sb.AppendFormat(" state:{0} ", State);
            sb.AppendFormat(" {0} -> {1}", SourceTile.ToString(), TargetTile.ToString());
            // The doubled braces print literal braces around the remaining time.
            sb.AppendFormat(" {{{0}}}", StateEndTime.FormatSecondsFromNow());
            return sb.ToString();
        }
    }
}
