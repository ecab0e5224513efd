/*
 * A regular, non-council survivor. It adds a story, accumulated damage and its own rules for max
 * level, rarity, wounds and promotion on top of SurvivorBase. Serialize raises DamageChanged only
 * when the damage key was present, and raises Changed on every call. Acquire and Delete send
 * server requests only when allowed; otherwise they unlock the UI and return false.
 */
using static JsonSerializable;
using UnityEngine;
using System;

public class Survivor : SurvivorBase {
	public string story;

	public int damage;
    public Action DamageChanged;

    public override bool AtMaxRarity {
        get { return rarity == SurvivorFormulae.survivor_max_rarity; }
    }

    public override bool AtMaxLevel {
        // The level cap comes from the player's survivor management building.
        get { return Level == Character.Instance.BuildingManager.SurvivorManagement().SurvivorMaxLevel; }
    }

    public override bool Wounded {
        // Wounded whenever current health is below its max.
        get { return !GetStat(SurvivorBase.Stat.Health).StatAtMax; }
    }

    public override ServerData.Commerce.ICommerceCost NextPromotionCost {
        get { return null; }
    }

    public override void Serialize(IStreamSerializer s) {
		base.Serialize(s);
		s.Serialize("story", ref story);
		if(s.Serialize("damage", ref damage)) {
			DispatchEvent(DamageChanged);
		}
		DispatchEvent(this.Changed);
	}

	/// <summary>
	/// Health share of current plus lost health: 60 health with 40 damage gives 0.6.
	/// </summary>
	public float HealthPercent() {
		var totalHealth = this.GetStat(Stat.Health).value;
		return totalHealth / (totalHealth + this.damage);
	}

	private bool HasNextRank {
		// nextRankLevel defaults to -1, so a survivor with no rank data from the server never has
		// a next rank.
		get { return talentOptions.Length > 0 && nextRankLevel > 0; }
	}

    public override bool IsReadyToPromote {
        get { return HasNextRank && Level >= nextRankLevel; }
    }

	/// <summary>
	/// With nextRankLevel 10, level 9 will increase rarity on its next level but is not yet ready
	/// to promote; at level 10 both are true.
	/// </summary>
	public override bool WillIncreaseRarity {
        get { return HasNextRank && Level + 1 >= nextRankLevel; }
	}

	public bool Acquire(int tierId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		var survivorCount = Character.Instance.survivors.Count;
		// Requires recruit status and a roster below the survivor management building's cap.
		if(IsRecruit && survivorCount < Character.Instance.BuildingManager.SurvivorManagement().MaxOwnedSurvivors) {
			SurvivorMessages.Acquire(id, tierId, success, error);
			return true;
		}
		
		UIMgr.Instance.IsUILocked = false;
		return false;
	}

	public bool Delete(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
		if(!IsRecruit) {
			SurvivorMessages.Delete(this.id, success, error);
			return true;
		}
		
		UIMgr.Instance.IsUILocked = false;
		return false;
	}

	public override bool ManualMatches(ManualArchetype candidate) {
		return false;
	}
}
