/*
 * Public view of a raiding party: owner, status, animation hint, state start and end times, and
 * source and target tiles, read by a keyed Serialize. Status drives the derived flags, with Active
 * covering outbound, scavenging and inbound and Dormant covering the rest. NextRelevantTime gives
 * the end of the current active state for timers.
 */
using System.Text;
using static JsonSerializable;
using TalreRia;

public class RaidingPartyPublic : ClassPool<RaidingPartyPublic>, ISerializable, ISerializeIdentifiable
{
	public int id;
	public int characterID;
	public string characterName;
	public Status status;
	public AnimationHint animationHint;
	public Timestamp stateStartAt;
	public Timestamp stateEndAt;
	public WorldTile TargetTile;
	public WorldTile SourceTile;

	public enum Status
	{
		inactive,
		outbound,
		scavenging,
		inbound,
		complete,
	}

	public enum AnimationHint
	{
		unset,
		moving_with_attack,
		moving_with_reinforce,
		successful_battle_then_guard,
		successful_battle_then_vanish,
		no_battle_then_guard,
		no_battle_then_vanish,
		successful_battle_then_move_with_reinforce,
		failed_battle_then_move_with_reinforce,
	}

	public bool Active
	{
		get { return (status == Status.outbound) || (status == Status.scavenging) || (status == Status.inbound); }
	}

	public bool Dormant
	{
		get { return !Active; }
	}

	public bool IsOutbound { get { return status == Status.outbound; } }
	public bool IsScavenging { get { return status == Status.scavenging; } }
	public bool IsInbound { get { return status == Status.inbound; } }

	public bool IsMarching
	{
		// Scavenging is active but not marching.
		get { return IsOutbound || IsInbound; }
	}

	/// <summary>
	/// Compares with the local player's character id.
	/// </summary>
	public bool IsMine { get { return Character.Instance.id == characterID; } }

	public long SerializationID
	{
		get { return id; }
	}

	public virtual void Serialize(IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("character_id", ref characterID);
		s.Serialize("character_name", ref characterName);
		s.SerializeEnum<Status>("status", ref status);
		s.SerializeEnum<AnimationHint>("animation_hint", ref animationHint);
		s.SerializeTimestamp("state_start_at", ref stateStartAt);
		s.SerializeTimestamp("state_end_at", ref stateEndAt);
		s.SerializeInline<WorldTile>("target_tile", ref TargetTile);
		s.SerializeInline<WorldTile>("source_tile", ref SourceTile);
	}

	public Timestamp NextRelevantTime()
	{
		if (Active)
		{
			return stateEndAt;
		}
		// A dormant party returns an offset of zero instead of stateEndAt.
		return Timestamp.FromOffset (0.0f);		// Only reason this ever gets called right now is the timer
	}

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		// Produces e.g. "12: status:outbound  A -> B {…}", the braces holding stateEndAt formatted
		// relative to now.
		sb.AppendFormat("{0}:", id);
		sb.AppendFormat(" status:{0} ", status);
		sb.AppendFormat(" {0} -> {1}", SourceTile.ToString(), TargetTile.ToString());
		sb.AppendFormat(" {{{0}}}", stateEndAt.FormatSecondsFromNow());
		return sb.ToString();
	}
}
