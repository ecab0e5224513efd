/*
 * Holds a mission result delivered as a mailbox report. Serialize reads or writes the mission
 * type, level, outcome, council troop, survivor troops and stat-check attempts. The Outcome enum
 * drives the success and failure flags, the header and the toast text.
 */
using UnityEngine;
using ServerData.Map.Nodes;

public class MissionReport : BaseReport
{
    private static readonly ImageRef ICON = new ImageRef("s3_msdf_mission", "s3_msdf_icons_info");
    
    public MissionType type;
	public int level;
	public Outcome outcome;
    public TroopData council;
	public TroopData[] survivors;
	/// <summary>
	/// One entry per stat check tried during the mission, with the attempt value and whether it
	/// passed.
	/// </summary>
	public ReqAttempt[] reqAttempts;
    
    public enum Outcome { Failure, Success }

    public class TroopData : JsonSerializable.ISerializable
    {
        public ImageRef portrait;
        /// <summary>
        /// Health values of one troop after the mission, along with the damage it took and its
        /// maximum.
        /// </summary>
        public int health, maxHealth, damageTaken;
        public int XpReward;

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("portrait", ref this.portrait);
            s.Serialize("max_health", ref this.maxHealth);
            s.Serialize("damage_taken", ref this.damageTaken);
            s.Serialize("health", ref this.health);
            s.Serialize("xp_reward", ref this.XpReward);
        }
    }
		
	public class ReqAttempt : JsonSerializable.ISerializable
	{
		public SurvivorBase.Stat stat;
		public int attempt;
		public bool success;
		
		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.SerializeEnum<SurvivorBase.Stat>("stat", ref stat);
			s.Serialize("attempt", ref attempt);
			s.Serialize("success", ref success);
		}
	}

    public override void Serialize(JsonSerializable.IStreamSerializer s)
    {
        base.Serialize(s);
		s.SerializeEnum<MissionType>("type", ref this.type);
		s.Serialize("level", ref this.level);
        s.SerializeEnum<Outcome>("outcome", ref this.outcome);
        // The council is one troop and survivors is an array, so they use Serialize and
        // SerializeArray.
        s.Serialize("council", ref this.council);
		s.SerializeArray<TroopData>("survivors", ref survivors);
		s.SerializeArray<ReqAttempt>("req_attempts", ref reqAttempts);
    }
    
    public bool WasSuccess
    {
        get { return outcome == Outcome.Success; }
    }
    
    /// <summary>
    /// Outcome has only Failure and Success, so exactly one of WasSuccess and WasFailure is true
    /// for any value in the enum.
    /// </summary>
    public bool WasFailure
    {
        get { return outcome == Outcome.Failure; }
    }

    public override string HeaderText
    {
        // Returns fixed English words, not localized keys as the other reports do.
        get { return WasSuccess ? "Success" : "Failure"; }
    }

    public override ImageRef icon
    { get { return ICON; } }
    
    public override Mailbox.PrefabKey PrefabKey
    {
        get { return Mailbox.PrefabKey.MissionReport; }
    }
    
    public override string ToToast
    {
        // Builds on HeaderText, e.g. "Mission Complete - Success".
        get { return "Mission Complete - " + HeaderText; }
    }
}
