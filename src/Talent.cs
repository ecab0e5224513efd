/*
 * A survivor talent as sent by the server, also exposed as an IBuff through its id, name, flavor,
 * icon and a short bonus string. Stat and target start as Invalid, so a talent missing those keys
 * fails SurvivorBase's relevance checks. The owner is not serialized; SurvivorBase.Serialize sets
 * it after loading the list.
 */
using static JsonSerializable;
using ServerData.Buffs;
using ServerData.Map.Nodes;

public class Talent : ISerializable, ISerializeIdentifiable, IBuff {
	public int id;
	public string name;
	public string flavor;
	public string symbol;
	public ImageRef icon;
	public int rarity;
	public TalentType type;
	public SurvivorBase.Stat stat = SurvivorBase.Stat.Invalid;
	public int value;
	public TalentTarget target = TalentTarget.Invalid;
	public TalentRole role;
	public NodeType location;

	public SurvivorBase owner;

	/// <summary>
	/// The situation a talent is matched against: the role being filled and the map node type.
	/// </summary>
	public class Blackboard {
		public TalentRole role;
		public NodeType location;
	}

	public long SerializationID {
		get { return id; }
	}

	public int Id {
		get { return id; }
	}

	public string Name {
		get { return name; }
	}

	public string Description {
		get { return flavor; }
	}

	public string Bonus {
		get { return ShortString();}
	}

	public ImageRef Icon {
		get { return icon; }
	}

	public void Serialize(IStreamSerializer s) {
		s.Serialize("id", ref id);
		s.Serialize("symbol", ref symbol);
		s.Serialize("name", ref name);
		s.Serialize("flavor", ref flavor);
		s.Serialize("icon", ref icon);
		s.Serialize("rarity", ref rarity);
		s.Serialize("value", ref value);
		s.SerializeEnum("type", ref type);
		s.SerializeEnum("stat", ref stat);
		s.SerializeEnum("target", ref target);
		s.SerializeEnum("role", ref role);
		s.SerializeEnum("location", ref location);
	}

	/// <summary>
	/// Wrapper for a server reply carrying an array of talents.
	/// </summary>
	public class NetResponse : ISerializable {
		public Talent[] talents;

		public virtual void Serialize(IStreamSerializer s) {
			s.SerializeArray("talents", ref talents);
		}
	}

	/// <summary>
	/// Any role or Invalid location acts as a wildcard, so a talent with role Any and location
	/// Invalid applies everywhere.
	/// </summary>
	public bool IsBlackboardRelevant(Talent.Blackboard blackboard) {
		if(role != TalentRole.Any && role != blackboard.role) {
			return false;
		}

		if(location != NodeType.Invalid && location != blackboard.location) {
			return false;
		}
	
		return true;
	}

	/// <summary>
	/// Stat-modifying talents show their value as a percentage, so 15 becomes "+15%"; every other
	/// type gives an empty string.
	/// </summary>
	public string ShortString() {
		if(type == TalentType.ModStat) {
			return string.Format("+{0}%", value);
		}
		return string.Empty;
	}
}
