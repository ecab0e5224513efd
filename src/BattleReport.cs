/*
 * Holds a battle result delivered as a mailbox report. Serialize reads or writes the report's
 * role, outcome, rewards and per-player outcomes by JSON key, and the nested PlayerOutcome,
 * CombatStats and TroopResult types serialize their own fields the same way. HeaderText turns role
 * and outcome into localization keys and joins the two translated strings, while icon and
 * PrefabKey give fixed values the mailbox uses to pick the art and the prefab.
 */
using UnityEngine;

public class BattleReport : BaseReport
{
	private static readonly ImageRef ICON = new ImageRef("s3_msdf_attack", "s3_msdf_icons_info");

	public enum Role { Attacker, Defender }
	public enum Outcome { Victory, Defeat }

	public Role role;

	public Outcome outcome;

	public ServerData.Reward[] resources;

	/// <summary>
	/// Index 0 is read as this player's outcome and index 1 as the opponent's, so the array needs
	/// at least two entries before either accessor below is used.
	/// </summary>
	public PlayerOutcome[] playerOutcomes;

	public PlayerOutcome ThisPlayerOutcome
	{
		get { return playerOutcomes[0]; }
	}

	public PlayerOutcome OtherPlayerOutcome
	{
		get { return playerOutcomes[1]; }
	}

	public class PlayerOutcome : JsonSerializable.ISerializable
	{
		public PlayerBrief player;

		public TroopResult council;

		public TroopResult[] survivors;

		public CombatStats combatStats;

		public float moralePercent;

		public int totalDamageDealt;

		public int percentRemainingHealth;

		public int councilLeadership;

		public int oldPower;

		public int newPower;

		/// <summary>
		/// Each field is passed by ref under its JSON key; survivors goes through SerializeArray
		/// because it is an array of nested serializable objects rather than a single value.
		/// </summary>
		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("player", ref player);
			s.Serialize("total_damage_dealt", ref this.totalDamageDealt);
			s.Serialize("percent_remaining_health", ref this.percentRemainingHealth);
			s.Serialize("morale_percent", ref this.moralePercent);
			s.Serialize("council_leadership", ref this.councilLeadership);
			s.Serialize("combat_stats", ref this.combatStats);
			s.Serialize("council", ref this.council);
			s.SerializeArray("survivors", ref survivors);
			s.Serialize("old_power", ref this.oldPower);
			s.Serialize("new_power", ref this.newPower);
		}
	}

	public class CombatStats : JsonSerializable.ISerializable
	{
		public int accuracy;

		public int attack;

		public int avoidance;

		public int defense;

		public int health;

		public int power;

		public int level;

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("accuracy", ref this.accuracy);
			s.Serialize("attack", ref this.attack);
			s.Serialize("avoidance", ref this.avoidance);
			s.Serialize("defense", ref this.defense);
			s.Serialize("health", ref this.health);
			s.Serialize("power", ref this.power);
			s.Serialize("level", ref this.level);
		}
	}

	public class TroopResult : JsonSerializable.ISerializable
	{
		public ImageRef portrait;

		public SurvivorBase.Class clazz;

		public int maxHealth;

		public int damageTaken;

		public int health;

		public int rarity;

		public int level;

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("portrait", ref this.portrait);
			// The troop class is an enum, so it goes through SerializeEnum instead of the plain
			// Serialize overloads used for the numeric fields.
			s.SerializeEnum("clazz", ref this.clazz);
			s.Serialize("max_health", ref this.maxHealth);
			s.Serialize("damage_taken", ref this.damageTaken);
			s.Serialize("health", ref this.health);
			s.Serialize("rarity", ref this.rarity);
			s.Serialize("level", ref this.level);
		}
	}

    public override string HeaderText
	{
		get
		{
            string role = string.Empty;
            string outcome = string.Empty;
			
			// Each enum value maps to a localization key rather than display text; the text itself
			// comes from LanguageManager at the end.
			switch(this.role)
			{
                case Role.Attacker:
                    role = "BattleReportHeaderRoleAttacker";
                    break;
                    
				case Role.Defender:
                    role = "BattleReportHeaderRoleDefender";
                    break;
			}
			
			switch(this.outcome)
			{
				case Outcome.Victory:
                    outcome = "BattleReportHeaderOutcomeVictory";
					break;
					
				case Outcome.Defeat:
                    outcome = "BattleReportHeaderOutcomeDefeat";
					break;
			}
             
            // The translated role and outcome are joined with one space, e.g. an Attacker with a
            // Victory outcome gives the attacker string, a space, then the victory string.
            return string.Format("{0} {1}", LanguageManager.Get(role), LanguageManager.Get(outcome));
		}
	}

	public override ImageRef icon
	{ get { return ICON; } }
	
	public override Mailbox.PrefabKey PrefabKey
	{
		get { return Mailbox.PrefabKey.BattleReport; }
	}

	public override void Serialize(JsonSerializable.IStreamSerializer s)
	{
		// Base fields are handled first, then this report's own keys.
		base.Serialize(s);
		s.SerializeEnum("role", ref role);
		s.SerializeEnum("outcome", ref outcome);
		s.SerializeArray<ServerData.Reward>("resources", ref resources);
		// The JSON key is "outcomes", while the field is playerOutcomes.
		s.SerializeArray<PlayerOutcome>("outcomes", ref playerOutcomes);
	}
}
