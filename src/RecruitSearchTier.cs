/*
 * One recruit-search tier with its costs, daily limit, cooldown and level gates, filled by a keyed
 * Serialize that then raises Changed. Availability combines three gates: the stored daily count
 * applies only until the reset timestamp completes, the cooldown timestamp blocks while
 * incomplete, and the unlock level is compared with the local intel recruitment building.
 */
using System;
using static JsonSerializable;
using ServerData.Commerce;

public class RecruitSearchTier : ISerializable, ISerializeIdentifiable
{
    public int id;
    public SerializedResourceCost[] searchCosts;
	public string name;
	public int searchesPerDay;
	private int searchesToday;
	public Timestamp dayResetAt;
	public int cooldown;
	public Timestamp cooldownAt;
	public int unlockLevel;
	public int minimumStealLevel;
    public int minimumTemplates;
    public int minRecruitLevel;
    public int maxRecruitLevel;
	public event Action Changed;

	/// <summary>
	/// Locked while the building level is below unlockLevel; stealing needs the level to reach
	/// minimumStealLevel.
	/// </summary>
	public bool IsLocked { get { return Character.Instance.BuildingManager.IntelRecruitment().Level() < unlockLevel; } }
	public bool CanSteal { get { return Character.Instance.BuildingManager.IntelRecruitment().Level() >= minimumStealLevel; } }

	/// <summary>
	/// Once the reset time has passed, the stored count reads as zero; e.g. 3 used of 5 gives 2
	/// remaining before the reset and 5 after.
	/// </summary>
	public int SearchesToday { get { return dayResetAt.IsIncomplete ? searchesToday : 0; } }
	public int SearchesRemaining { get { return searchesPerDay - SearchesToday; } }
	public bool AtSearchLimit { get { return SearchesToday >= searchesPerDay; } }
	public bool IsCoolingDown { get { return cooldownAt.IsIncomplete; } }

	/// <summary>
	/// Every gate must be open: under the daily limit, not cooling down and unlocked.
	/// </summary>
	public bool IsAvailable { get { return !AtSearchLimit && !IsCoolingDown && !IsLocked; } }

	public long SerializationID
	{
		get { return id; }
    }

	public void Serialize(IStreamSerializer s)
    {
        s.Serialize("id", ref id);
        s.Serialize("name", ref name);
        s.SerializeArray<SerializedResourceCost>("search_cost", ref searchCosts);
		s.Serialize("searches_per_day", ref searchesPerDay);
		s.Serialize("searches_today", ref searchesToday);
		s.SerializeTimestamp("day_reset_in", ref dayResetAt);
		s.Serialize("cooldown", ref cooldown);
		s.SerializeTimestamp("cooldown_in", ref cooldownAt);
		s.Serialize("unlock_level", ref unlockLevel);
		s.Serialize("steal_level", ref minimumStealLevel);
		s.Serialize("min_templates", ref minimumTemplates);
        s.Serialize("min_level", ref minRecruitLevel);
        s.Serialize("max_level", ref maxRecruitLevel);

		if (Changed != null) Changed();
    }
}
