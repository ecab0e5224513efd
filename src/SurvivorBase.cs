/*
 * Shared model for survivors and council members: identity, rarity, status, level progress, stats
 * and talents as sent by the server, with status queries and talent relevance checks. Factory
 * picks Council or Survivor from the "clazz" string before the object is serialized. Serialize
 * points each loaded talent's owner back at this object, which IsTalentRelevant relies on for Self
 * talents. Subclasses supply the max-level, max-rarity, wound and promotion rules. Upgrade sends a
 * request only for an available survivor below max rarity; otherwise it unlocks the UI.
 */
using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Commerce;
using UnityEngine;

public abstract class SurvivorBase : ISerializable, ISerializeIdentifiable, ISurvivorBase {
	public enum Status : int {
		unassigned = 0,
		on_raid = 1,
		critically_wounded = 3,
		recruit = 4,
		dead = 5,
		training = 6,
		healing = 7,
		pending_heal = 8,
	}

	/// <summary>
	/// Count equals the number of kinds from Accuracy through XpPercent, 0 to 12.
	/// </summary>
	public enum Stat : int {
		Accuracy = 0,
		Attack = 1,
		Avoidance = 2,
		Defense = 3,
		Health = 4,
		Power = 5,
		Leadership = 6,
		Load = 7,
		GatherSpeed = 8,
		MarchSpeed = 9,
		Xp = 10,
		MarchSpeedPercent = 11,
		XpPercent = 12,
		Invalid = 999,
		Count = 13
	}

	/// <summary>
	/// IsTalentRelevant casts these values to TalentTarget, so the combat classes must share
	/// numbers with the matching targets.
	/// </summary>
	public enum Class : int {
		Council = -1,
		Assault = 0,
		Guard = 1,
		Scavenger = 2,
		Sniper = 3,
		Survivor = 998,
		Invalid = 999,
	}

	public const int StatCount = 11;

	public int id;
	public int rarity;
	public int nextRankLevel = -1;
	public int nextRarityCost;
	public Status status;
	public ServerData.LevelProgress LevelProgress;
	public List<StatEntry> stats;
	public List<Talent> talents;
	public Talent[] talentOptions;

	public string name;
	public ImageRef portrait;
	
	public string flavor;
	
	public string templateName;
	public Class clazz;

	public System.Action Changed;

    public abstract bool AtMaxRarity { get; }
    public abstract bool AtMaxLevel { get; }
    public abstract bool Wounded { get; }
    public abstract bool ManualMatches(ManualArchetype candidate);
    public abstract bool IsReadyToPromote { get; }
    public abstract bool WillIncreaseRarity { get; }

    private static readonly ImageRef SNIPER_ICON = new ImageRef("s3_msdf_classicons_sniper", "s3_msdf_classicons_info");
	private static readonly ImageRef ASSAULT_ICON = new ImageRef("s3_msdf_classicons_gun", "s3_msdf_classicons_info");
	private static readonly ImageRef GUARD_ICON = new ImageRef("s3_msdf_classicons_shield", "s3_msdf_classicons_info");
	private static readonly ImageRef SCAVENGER_ICON = new ImageRef("s3_msdf_classicons_hand", "s3_msdf_classicons_info");
	private static readonly ImageRef COUNCIL_ICON = new ImageRef("s3_msdf_classicons_council", "s3_msdf_classicons_info");

    protected SurvivorBase() {}

	public long SerializationID {
		get { return id;}
	}

	public int Id() {
		return id;
	}

	public int Rarity() {
		return rarity;
	}

	public string Name() {
		return name;
	}

	public string Flavor() {
		return flavor;
	}

	public string TemplateName() {
		return templateName;
	}

	public Class Clazz() {
		return clazz;
	}

	public ImageRef Portrait() {
		return portrait;
	}

	public bool Available {
		get { return status == Status.unassigned; }
	}

	public bool IsRecruit {
		get { return status == Status.recruit; }
	}

	public bool IsEnlisted {
		get { return !IsRecruit; }
	}

	public bool IsCriticallyWounded {
		get { return status == Status.critically_wounded; }
	}

	/// <summary>
	/// True for enlisted survivors whose status is anything other than unassigned, for example on a
	/// raid, training or healing.
	/// </summary>
	public bool Busy {
		get { return IsEnlisted && !Available; }
	}

	public bool IsRaiding {
		get { return status == Status.on_raid; }
	}

	public bool IsPendingHeal {
		get { return status == Status.pending_heal; }
	}

    public bool IsTraining {
        get { return status == Status.training; }
    }

    public bool IsHealing {
        get { return status == Status.healing; }
    }

    public virtual ICommerceCost NextPromotionCost {
        // Null at max rarity; otherwise priced in the manual item that ItemArchetypeCache pairs
        // with this survivor.
        get { return AtMaxRarity ? null : this.ManualArchetype.MakeCost(nextRarityCost); }
    }

    public ItemArchetype ManualArchetype {
        get { return ItemArchetypeCache.Instance.ManualForSurvivor(this); }
    }


    public int PowerLevel {
		get { return Mathf.CeilToInt(GetStat(Stat.Power).value); }
	}

    public int Level {
        // Zero until level progress has been serialized.
        get { return LevelProgress == null ? 0 : LevelProgress.Level; }
    }

	public bool Council {
		get { return clazz == Class.Council; }
	}

	public string TroopTypeKey {
		get { return Council ? "council" : "survivor"; }
	}

	public override string ToString() {
		return string.Format("{0}: {1}", id, name);
	}

	/// <summary>
	/// The class name is parsed case-insensitively, so "council" builds a Council and any other
	/// valid class builds a Survivor. An unknown name makes Enum.Parse throw. A missing "clazz" key
	/// returns null.
	/// </summary>
	public static SurvivorBase Factory(IDictionary<string, object> dict) {
		SurvivorBase instance = null;
		object clazzObj;
		if (dict.TryGetValue("clazz", out clazzObj)) {
			string s = clazzObj as string;
			Class c = (Class)System.Enum.Parse(typeof(Class), s, true);
			if (c == Class.Council) {
				instance = new Council();
			}
			else {
				instance = new Survivor();
			}
		}
		return instance;
	}

	public virtual void Serialize(IStreamSerializer s) {
		s.Serialize("id", ref id);
		s.Serialize("rarity", ref rarity);
		s.Serialize("next_rank_level", ref nextRankLevel);
        s.Serialize("next_rarity_cost", ref nextRarityCost);
		s.SerializeEnum("status", ref status);
		s.Serialize("level_progress", ref this.LevelProgress);
		s.SerializeList("stats", ref stats);
		// Owners are set only when the talents key was present and produced a list.
		if (s.SerializeList("talents", ref talents) && talents != null) {
			for (int i = 0; i < talents.Count; i++) {
				talents[i].owner = this;
			}
		}
		s.SerializeArray("talent_options", ref talentOptions);
		s.Serialize("name", ref name);
		s.Serialize("portrait", ref portrait);
		s.Serialize("flavor", ref flavor);
		s.Serialize("template_name", ref templateName);
		s.SerializeEnum("clazz", ref clazz);
	}

	/// <summary>
	/// Returns the first talent with that rarity, or null. Talents must already be loaded.
	/// </summary>
	public Talent TalentForRarity(int rarity) {
		for (int i = 0; i < talents.Count; i++) {
			if (talents[i].rarity == rarity) {
				return talents[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Appends only stat-modifying talents with a real stat and target whose role and location
	/// match the blackboard. It leaves existing entries in result untouched.
	/// </summary>
	public void CollectTalentsRelevantToBlackboard(ref List<Talent> result, Talent.Blackboard blackboard) {
		for (int i = 0; i < talents.Count; i++) {
			if(talents[i].type == TalentType.ModStat
			   && talents[i].stat != SurvivorBase.Stat.Invalid
			   && talents[i].target != TalentTarget.Invalid
			   && talents[i].IsBlackboardRelevant(blackboard)) {
				result.Add(talents[i]);
			}
		}
	}

	/// <summary>
	/// A null talent counts as relevant. All matches everyone and Invalid matches no one. Self
	/// matches only the owner, by id. Council and Survivor split on the Council flag. Any other
	/// target must equal this survivor's class number.
	/// </summary>
	public bool IsTalentRelevant(Talent talent) {
		if(talent == null) {
			return true;
		}

		if(talent.target != TalentTarget.All) {
			if(talent.target == TalentTarget.Invalid) {
				return false;
			}
			if(talent.target == TalentTarget.Self) {
				if(talent.owner.id != id) {
					return false;
				}
			}
			else if(talent.target == TalentTarget.Council) {
				if(!Council) {
					return false;
				}
			}
			else if(talent.target == TalentTarget.Survivor) {
				if(Council) {
					return false;
				}
			}
			else if(talent.target != (TalentTarget)clazz) {
				return false;
			}
		}
		
		return true;
	}

	public ImageRef ClassIcon {
		get { return GetClassIcon(this.clazz); }
	}


	public static ImageRef GetClassIcon(Class clazz) {
		switch (clazz) {
		case Class.Assault:
			return ASSAULT_ICON;
		case Class.Guard:
			return GUARD_ICON;
		case Class.Scavenger:
			return SCAVENGER_ICON;
		case Class.Sniper:
			return SNIPER_ICON;
		case Class.Council:
			return COUNCIL_ICON;
		default:
			return null;
		}
	}

	protected void DispatchEvent(System.Action action) {
		if(action != null) {
			action();
		}
	}

	public bool Upgrade(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error, int talentChoice) {
        if(!AtMaxRarity && Available) {
            SurvivorMessages.Upgrade(id, Council, talentChoice, success, error);
            return true;
        }
        UIMgr.Instance.IsUILocked = false;
		return false;
	}

	/// <summary>
	/// Never returns null: missing stats or a missing list give StatEntry.NullEntry.
	/// </summary>
	public StatEntry GetStat(Stat stat) {
		if(stats == null) {
			return StatEntry.NullEntry;
		}

		var statEntry = stats.Find(s => s.stat == stat);
		if(statEntry != null) {
			return statEntry;
		}

		return StatEntry.NullEntry;
	}

	/// <summary>
	/// Everything except Health and Power, in list order. The stats list must be loaded.
	/// </summary>
	public List<StatEntry> GetSecondaryStats() {
		var returnList = new List<StatEntry>();
		for (int i = 0; i < stats.Count; i++) {
			var stat = stats[i];
			if(stat.stat == Stat.Health || stat.stat == Stat.Power) {
				continue;
			}
			returnList.Add(stat);
		}
		return returnList;
	}

	public int WellnessPointDeficiency(ServerData.Buildings.WellnessPointsType wellnessPointsType) {
		switch(wellnessPointsType) {
            case ServerData.Buildings.WellnessPointsType.Xp:
                return LevelProgress.XpDeficit;
			case ServerData.Buildings.WellnessPointsType.Health:
				var healthStat = GetStat(Stat.Health);
				// The current value is truncated first, so a max of 100 with a value of 72.6 gives
				// a deficiency of 28.
				return healthStat.max - (int)healthStat.value;
			default:
				return 0;
		}
	}
}
