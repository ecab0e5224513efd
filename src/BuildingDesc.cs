/*
 * Holds the design data for one building type, deserialized from JSON: names, texts, icons and a
 * list of per-level entries. Each level carries power, xp, building and resource requirements, and
 * effect and constraint tables. Level.IsSatisfied checks building requirements against the
 * player's highest building levels and resource requirements against the character's balances.
 * Building uses GetLevel and DoesLevelExist to find its current level, its next level and whether
 * it is at max level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingDesc : JsonSerializable.ISerializable, JsonSerializable.ISerializeIdentifiable
{
    public int				id;
	public string			symbol;
	public string			name;
    public string			plural_name;
    public string			flavor_text;
    public string			action_text;
	public string			action_complete_text;

	public ImageRef			building_icon;
    public ImageRef			action_icon;

    /// <summary>
    /// Entries are keyed by their own level field, not by position; GetLevel scans for the match.
    /// </summary>
    public List<Level>		levels = new List<Level>();

    public class Level : JsonSerializable.ISerializable
    {
        public int						level;
		public int						power;
		public int						xp;

		public BuildingRequirement[]	buildingRequirements;
        public ResourceRequirement[]	resourceRequirements;

		/// <summary>
		/// Lazily built copy of the effect keys; Serialize nulls it so it is rebuilt after the
		/// effects table changes.
		/// </summary>
		private string[]				_effectsKeys;
		protected Dictionary<string, float> _effects = new Dictionary<string, float>();
		protected Dictionary<string, float> _constraints = new Dictionary<string, float>();

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("level", ref level);
            s.Serialize("power", ref power);
            s.Serialize("xp", ref xp);

			s.SerializeArray("building_requirements", ref buildingRequirements);
            s.SerializeArray("resource_requirements", ref resourceRequirements);

			s.SerializeDictionary<float>("effects", ref _effects);
			s.SerializeDictionary<float>("constraints", ref _constraints);

			_effectsKeys = null;
        }

	    /// <summary>
	    /// Returns the first resource requirement whose resource type is Time, or null when there
	    /// is none or the array is absent.
	    /// </summary>
	    public ResourceRequirement GetTimeRequirement()
	    {
		    if (resourceRequirements != null)
		    {
				for (int i = 0; i < resourceRequirements.Length; i++)
				{
					if (resourceRequirements[i].Resource.type == ResourceDescription.Type.Time)
					{
						return resourceRequirements[i];
					}
				}
		    }
		    return null;
	    }

		/// <summary>
		/// Building requirements are checked first, then resources, and the check stops at the
		/// first failure. A null array counts as satisfied. Example: a requirement for building A
		/// at level 3 while the player's best A is level 2 returns false without checking
		/// resources.
		/// </summary>
		public bool IsSatisfied()
		{
			bool result = true;

			result &= BuildingRequirementsAreSatisfied();

			if (result && resourceRequirements != null)
			{
				for(int i = 0; i < resourceRequirements.Length; ++i)
				{
					result &= resourceRequirements[i].IsSatisifed();
					if (!result) break;
				}
			}
					
			return result;
		}

		public bool BuildingRequirementsAreSatisfied()
		{
			bool result = true;

			if (buildingRequirements != null)
			{
				for(int i = 0; i < buildingRequirements.Length; ++i)
				{
					result &= buildingRequirements[i].IsSatisifed();
					if (!result) break;
				}
			}

			return result;
		}

	    /// <summary>
	    /// Returns the same cached array on every call until the next Serialize, so changes a
	    /// caller makes to it show up for later callers.
	    /// </summary>
	    public string[] GetEffectKeys()
	    {
		    if (_effectsKeys == null)
		    {
			    _effectsKeys = new string[_effects.Count];
			    _effects.Keys.CopyTo(_effectsKeys, 0);
		    }
		    return _effectsKeys;
	    }

	    /// <summary>
	    /// Falls back to aDefault when the key is missing; GetConstraint does the same, with a
	    /// default of 0.
	    /// </summary>
	    public float GetEffect(string key, float aDefault)
	    {
		    float result;
		    bool found = _effects.TryGetValue(key, out result);
		    if (found) return result;
		    return aDefault;
	    }

	    public float GetConstraint(string key, float aDefault = 0f)
	    {
		    float result;
		    bool found = _constraints.TryGetValue(key, out result);
		    if (found) return result;
		    return aDefault;
	    }
    };

    public class BuildingRequirement : JsonSerializable.ISerializable
	{
		public string buildingSymbol;
		public int level;

		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.Serialize("building", ref buildingSymbol);
			s.Serialize("level", ref level);
		}

		/// <summary>
		/// Compares against the highest level among all buildings with that symbol, so one building
		/// at or above the required level is enough.
		/// </summary>
		public bool IsSatisifed()
		{
			var buildingLevel = Character.Instance.BuildingManager.GetHighestBuildingLevel(buildingSymbol);
			return buildingLevel >= level;
		}
	}

    public class ResourceRequirement : JsonSerializable.ISerializable
    {
        public int amount;

        /// <summary>
        /// Only the resource id comes from JSON. The Resource getter resolves the description
        /// through GameData on first read and keeps it once it is non-null.
        /// </summary>
        private int _resourceId;
        private ResourceDescription _resource;
        public ResourceDescription Resource
        {
            get
            {
                if (_resource == null)
                {
                    GameData.Instance.GetResource(_resourceId, ref _resource);
                }
                return _resource;
            }
        }

        public void Serialize(JsonSerializable.IStreamSerializer s)
        {
            s.Serialize("resource", ref _resourceId);
            s.Serialize("amount", ref amount);
        }

		public bool IsSatisifed()
		{
			// Builds a cost of amount units of this resource and asks the character whether its
			// balance covers it.
			return Character.Instance.CanAffordCost(Resource.MakeCost(amount));
		}

        public ServerData.Commerce.ICommerceCost MakeCost()
        {
            return new ServerData.Commerce.CommerceCost(this.Resource, this.amount);
        }
    };

    public long SerializationID
	{
		get { return id; }
	}

	public void Serialize(JsonSerializable.IStreamSerializer s)
	{
		s.Serialize("id", ref id);
		s.Serialize("symbol", ref symbol);
		s.Serialize("name", ref name);
		s.Serialize("plural_name", ref plural_name);
		s.Serialize("flavor_text", ref flavor_text);
        s.Serialize("action_text", ref action_text);
        s.Serialize("action_complete_text", ref action_complete_text);

        s.Serialize("building_icon", ref building_icon);
        s.Serialize("action_icon", ref action_icon);

		s.SerializeList("levels", ref levels);
	}

    /// <summary>
    /// Linear search on each level's own level field; returns null when no entry matches, and
    /// DoesLevelExist relies on that.
    /// </summary>
    public Level GetLevel(int level)
    {
		for(int i = 0; i < levels.Count; ++i)
		{
			if (levels[i].level == level) return levels[i];
		}
		return null;
    }

    public bool DoesLevelExist(int level)
    {
        return GetLevel(level) != null;
    }
}
