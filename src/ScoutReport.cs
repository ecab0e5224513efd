/*
 * Holds a scouting result delivered as a mailbox report, seen from the attacker's or the
 * defender's side. It serializes the scouted character's details, council, power, rewards, troop
 * counts by class, time and source node. Role decides both the header text and which node Location
 * describes.
 */
using UnityEngine;
using ServerData.Map.Nodes;

public class ScoutReport : BaseReport
{
    private static readonly ImageRef ICON = new ImageRef("s3_msdf_nocs", "s3_msdf_icons_info");
    
    public enum Role { Attacker, Defender }

	public Role role;
	
	public string name;
	/// <summary>
	/// Starts as an empty string, so it stays empty if "council_name" is absent.
	/// </summary>
	public string councilName = string.Empty;
	public int survivorCount;
	public ServerData.Reward[] resources;
	public int scoutedCharacterId;
    public int scoutedCharacterAvatar;
	public int scoutedCharacterLevel;
	public int councilId;
	public int power;

	/// <summary>
	/// Troop counts for each survivor class found at the scouted target.
	/// </summary>
	public int assaultCount;
	public int guardCount;
	public int scavengerCount;
	public int sniperCount;

	public Timestamp time;
	/// <summary>
	/// The node the scout came from; Location uses it only for the defender.
	/// </summary>
	public MiniNode source;

    public override void Serialize(JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
		s.SerializeEnum<Role>("role", ref role);
        s.Serialize("survivor_count", ref survivorCount);
		s.SerializeArray<ServerData.Reward>("resources", ref resources);
        s.Serialize("source", ref source);
		s.Serialize("scouted_character_id", ref scoutedCharacterId);
        s.Serialize("name", ref name);
		s.Serialize("scouted_character_avatar", ref scoutedCharacterAvatar);
        s.Serialize ("scouted_character_level", ref this.scoutedCharacterLevel);
		s.Serialize("council_id", ref councilId);
        s.Serialize("council_name", ref councilName);
        s.Serialize("power", ref this.power);
		s.Serialize("assault_count", ref this.assaultCount);
		s.Serialize("guard_count", ref this.guardCount);
		s.Serialize("scavenger_count", ref this.scavengerCount);
		s.Serialize("sniper_count", ref this.sniperCount);
        // time is written with SerializeTimestamp rather than a plain value.
        s.SerializeTimestamp("time", ref time);
    }

	public override string HeaderText
	{
		get
		{
			// A role outside the enum gives an empty header.
			switch (role)
			{
				case Role.Attacker:
                    return LanguageManager.Get("ScoutReportHeaderRoleAttacker");
				case Role.Defender:
					return LanguageManager.Get("ScoutReportHeaderRoleDefender");
				default:
					return string.Empty;
			}
		}
	}

    public override ImageRef icon
    { get { return ICON; } }
    
    public override Mailbox.PrefabKey PrefabKey
    {
		get { return Mailbox.PrefabKey.ScoutingReport; }
    }

    public override string ToToast
    {
		get { return HeaderText; }
    }

	public override string Location
	{
		get
		{
			// An attacker sees the scouted node, read from the base report. A defender sees the
			// scout's source, or an empty string if there is none.
			switch(role)
			{
				case Role.Attacker:
					return node.ToString();

				case Role.Defender:
					if (source != null)
					{
						return source.ToString();
					}
					break;
			}
			
			return string.Empty;
		}
	}

	public bool IsAttacker
	{
		get
		{
			return role == Role.Attacker;
		}
	}
}
