/*
 * One survivor stat as sent by the server: current value, cap, next cap and a self-bonus fraction.
 * Static helpers turn a stat kind into an icon, a localized name and display text. NullEntry is
 * what SurvivorBase.GetStat returns for an absent stat. Its stat is Invalid, so it gets no icon or
 * name.
 */
using static JsonSerializable;
using UI;

public class StatEntry : ISerializable, ISerializeIdentifiable {
	public static readonly StatEntry NullEntry = new StatEntry {
		id = 999,
		stat = SurvivorBase.Stat.Invalid
	};

	public int id;
	public SurvivorBase.Stat stat;
	public float value;
	public int max;
	public int nextMax;
	public float selfBonus;

	private static readonly ImageRef ACCURACY_ICON = new ImageRef("s3_msdf_accuracy", "s3_msdf_icons_info");
	private static readonly ImageRef ATTACK_ICON = new ImageRef("s3_msdf_attack", "s3_msdf_icons_info");
	private static readonly ImageRef AVOIDANCE_ICON = new ImageRef("s3_msdf_avoidance", "s3_msdf_icons_info");
	private static readonly ImageRef DEFENSE_ICON = new ImageRef("s3_msdf_defense", "s3_msdf_icons_info");
	private static readonly ImageRef HEALTH_ICON = new ImageRef("s3_msdf_health", "s3_msdf_icons_info");
	private static readonly ImageRef POWER_ICON = new ImageRef("s3_icons_power", "s3_msdf_icons_info");
	private static readonly ImageRef LEADERSHIP_ICON = new ImageRef("s3_msdf_leadership", "s3_msdf_icons_info");
	private static readonly ImageRef LOAD_ICON = new ImageRef("s3_msdf_load", "s3_msdf_icons_info");
	private static readonly ImageRef GATHER_SPEED_ICON = new ImageRef("s3_msdf_loot", "s3_msdf_icons_info");
	private static readonly ImageRef MARCH_SPEED_ICON = new ImageRef("s3_icons_speed", "s3_msdf_icons_info");

	/// <summary>
	/// Example: a march speed of 5 displays as 18.
	/// </summary>
	private const float MarchSpeedToKMPerHour = 3.6f;
	/// <summary>
	/// Example: a gather speed of 0.5 displays as 1800.
	/// </summary>
	private const float GatherSpeedToResourcesPerHour = 3600f;

	public long SerializationID {
		get { return id; }
	}

	/// <summary>
	/// Exact comparison of a float with an int, so a value of 99.5 against a max of 100 is not at
	/// max.
	/// </summary>
	public bool StatAtMax {
		get { return value == max; }
	}

	/// <summary>
	/// selfBonus is a fraction: a value of 50 with a bonus of 0.2 gives 60.
	/// </summary>
	public float ValueWithSelfBonus {
		get { return value * (1f + selfBonus); }
	}

	/// <summary>
	/// Truncates, so a max of 45 with a bonus of 0.1 gives 49.5, then 49.
	/// </summary>
	public int MaxWithSelfBonus {
		get { return (int)(max * (1f + selfBonus)); }
	}

	public void Serialize(IStreamSerializer s) {
		// The server names a stat by its number, which is also its id. The id is written last, so
		// the saved "id" stays that number and is not replaced by the stat's name.
		s.SerializeEnum("id", ref stat);
		s.Serialize("id", ref id);
		s.Serialize("value", ref value);
		s.Serialize("max", ref max);
		s.Serialize("next_max", ref nextMax);
		s.Serialize("self_bonus", ref selfBonus);
	}

	public ImageRef StatIcon {
		get { return GetStatIcon(stat); }
	}

	public static string ToDisplayValueString(StatEntry statEntry) {
		return ToDisplayValueString(statEntry.stat, statEntry.ValueWithSelfBonus);
	}

	/// <summary>
	/// Only the two speed stats are scaled and formatted with a localized template. Every other
	/// stat prints its raw float.
	/// </summary>
	public static string ToDisplayValueString(SurvivorBase.Stat stat, float value) {
		switch(stat) {
		case SurvivorBase.Stat.MarchSpeed:
			return string.Format(LanguageManager.Get("MarchSpeedAsKMPerHour"), value * MarchSpeedToKMPerHour);
		case SurvivorBase.Stat.GatherSpeed:
			return string.Format(LanguageManager.Get("GatherSpeedAsResourcesPerHour"), (int)(value * GatherSpeedToResourcesPerHour));
		default:
			return value.ToString();
		}
	}

	/// <summary>
	/// Only the ten displayable stats have icons; Xp, the percent stats and Invalid return null.
	/// </summary>
	public static ImageRef GetStatIcon(SurvivorBase.Stat stat) {
		switch (stat) {
		case SurvivorBase.Stat.Accuracy:
			return ACCURACY_ICON;
		case SurvivorBase.Stat.Attack:
			return ATTACK_ICON;
		case SurvivorBase.Stat.Avoidance:
			return AVOIDANCE_ICON;
		case SurvivorBase.Stat.Defense:
			return DEFENSE_ICON;
		case SurvivorBase.Stat.Health:
			return HEALTH_ICON;
		case SurvivorBase.Stat.Power:
			return POWER_ICON;
		case SurvivorBase.Stat.Leadership:
			return LEADERSHIP_ICON;
		case SurvivorBase.Stat.Load:
			return LOAD_ICON;
		case SurvivorBase.Stat.GatherSpeed:
			return GATHER_SPEED_ICON;
		case SurvivorBase.Stat.MarchSpeed:
			return MARCH_SPEED_ICON;
		default:
			return null;
		}
	}

	/// <summary>
	/// Stats without a label, including Invalid and the Xp kinds, return null.
	/// </summary>
	public static string GetStatName(SurvivorBase.Stat stat) {
		string labelsKey = null;
		switch (stat) {
		case SurvivorBase.Stat.Accuracy:
			labelsKey = "StatAccuracy";
			break;
		case SurvivorBase.Stat.Attack:
			labelsKey = "StatAttack";
			break;
		case SurvivorBase.Stat.Avoidance:
			labelsKey = "StatAvoidance";
			break;
		case SurvivorBase.Stat.Defense:
			labelsKey = "StatDefense";
			break;
		case SurvivorBase.Stat.Health:
			labelsKey = "StatHealth";
			break;
		case SurvivorBase.Stat.Power:
			labelsKey = "StatPower";
			break;
		case SurvivorBase.Stat.Leadership:
			labelsKey = "StatLeadership";
			break;
		case SurvivorBase.Stat.Load:
			labelsKey = "StatLoad";
			break;
		case SurvivorBase.Stat.GatherSpeed:
			labelsKey = "StatGatherSpeed";
			break;
		case SurvivorBase.Stat.MarchSpeed:
			labelsKey = "StatMarchSpeed";
			break;
		default:
			return null;
		}
		if(labelsKey != null) {
			return LanguageManager.Get(labelsKey);
		}
		else {
			return "invalid";
		}
	}
}
