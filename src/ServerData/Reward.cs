/*
 * Describes one reward, a resource, an item or a loot crate, by type, symbol and quantity, and
 * resolves its display name and icon on demand. Resource rewards parse Symbol into a
 * ResourceDescription.Type during Serialize and look the description up in GameData when it is
 * first needed. Item rewards look up an archetype by Symbol. EphemeralResponse wraps a serialized
 * list of rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using static JsonSerializable;

namespace ServerData
{
	public class Reward : ISerializable
	{
        public class EphemeralResponse : ISerializable
        {
            public List<Reward> rewards;

            public virtual void Serialize(IStreamSerializer s)
            {
                s.SerializeList<List<Reward>>("rewards", ref rewards);
            }

            public virtual bool HasRewards()
            {
                return (rewards != null) && (rewards.Count != 0);
            }
        }

		public enum Type
		{
			Resource,
			Item,
			Loot,
			/// <summary>
			/// Alias of Resource, so either name gives the same value.
			/// </summary>
			RESOURCES = Resource
		}

		// Polymorphism jazz
		public Type type;
		
		public string Symbol;
		public int Quantity;
		
		ResourceDescription.Type resourceType = ResourceDescription.Type.Invalid;
		
		ItemArchetype _item;
		public ItemArchetype Item
		{
			get
			{
				// Cached once found; a null result is looked up again on the next access.
				_item = _item ?? ItemArchetypeCache.Instance.FindArchetype(Symbol);
				return _item;
			}
		}
		
		ResourceDescription _resource;
		ResourceDescription resource
		{
			get 
			{
				if (_resource == null)
					_resource = global::GameData.Instance.GetResource(resourceType);
				return _resource;
			}
		}
		
		public ImageRef icon
		{
			get 
			{
				switch(type)
                {
				case Type.Resource:
					return resource.icon;
				case Type.Item:
					if (Item != null)
						return Item.icon;
					else
						return null;
				case Type.Loot:
					// Loot rewards always use this fixed icon and name.
					return new ImageRef("s3_msdf_offer", "s3_msdf_icons_info");
				default:
					return null;
				}
			}
		}
		
		public string name
		{
			get 
			{
				switch(type)
                {
				case Type.Resource:
					return resource.name;
				case Type.Item:
					if (Item != null)
						return Item.name;
					else
						return string.Empty;
				case Type.Loot:
					return "Premium Crate";
				default:
					return string.Empty;
				}
			}
		}
		
		public Reward(){}
		public Reward(ResourceProductionMessages.ProductionClaim claim)
		{
			// Sets the cached description directly and leaves resourceType Invalid; the resource
			// getter does not consult it while _resource is set.
			_resource = claim.resource;
			type = Type.Resource;
			Symbol = claim.resource.symbol;
			Quantity = claim.amount;
		}
		
		public virtual void Serialize (IStreamSerializer s)
		{
			s.SerializeEnum<Type>("type", ref type);
			s.Serialize("symbol", ref Symbol);
			s.Serialize("quantity", ref Quantity);
			
			if(type == Type.Resource)
			{
				// Case-insensitive, so "fuel" or "FUEL" gives Fuel; a symbol that names no member
				// makes Enum.Parse throw.
				resourceType = (ResourceDescription.Type)System.Enum.Parse(typeof(ResourceDescription.Type), Symbol, true);
			}
		}
		
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(name);
			sb.Append(": ");
			// Signed format: 5 gives "+5", -3 gives "-3", 0 gives "0".
			sb.Append(Quantity.ToString("+#;-#;0"));
			return sb.ToString();
		}

		public string ToNotificationText()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(name);
			sb.Append(": ");
			sb.Append(Quantity.ToString("+#;-#;0"));
			if (icon != null)
			{
				// Appends a sprite tag naming the icon file after the amount.
				sb.Append("<sprite name=\"");
				sb.Append(icon.file);
				sb.Append("\">");
			}
			return sb.ToString();
		}
   }
}
