/*
 * Declares raiding party states and kinds and the read-only contract for a party: its character,
 * state with start and end timestamps, load, survivor count, and source and target tiles.
 */
using static JsonSerializable;

namespace ServerData.Map.RaidingParties
{
    public enum RaidingPartyState
    {
        /// <summary>
        /// inactive is 0, so an unset state reads as inactive; the values run 0 to 4 in declared
        /// order.
        /// </summary>
        inactive,
        outbound,
        scavenging,
        inbound,
        complete
    }

    public enum RaidingPartyType
    {
        Raiding,
        Scouting,
        Reinforcing
    }

    public interface IRaidingParty : IDeletable, ISerializable, ISerializeIdentifiable
    {
        int Id { get; }
        int CharacterID { get; }
        bool IsAggressive { get; }
        bool IsRaiding { get; }
        bool IsActive { get; }
        bool Dormant { get; }
        bool IsOutbound { get; }
        bool IsScavenging { get; }
        bool IsInbound { get; }
        bool IsMarching { get; }
        bool IsPlayer { get; }
        bool IsComplete { get; }
        RaidingPartyState State { get; }
        RaidingPartyType Type { get; }
        Timestamp StateStartTime { get; }
        Timestamp StateEndTime { get; }
        int TotalLoad { get; }
        int SurvivorCount { get; }
        WorldTile TargetTile { get; }
        WorldTile SourceTile { get; }
    }
}
