/*
 * Describes a kind of item as the server sends it: numeric id, symbol, type, display text and
 * icon. Factory reads the raw dictionary's type value and picks the concrete subclass before any
 * fields are read. The cache uses it for its polymorphic list. The IItem properties return the
 * stored fields. The commerce members pair the archetype with an amount, with the character's held
 * quantity, or with an item_store listing matched by symbol.
 */
using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Commerce;

public class ItemArchetype : ISerializable, ISerializeIdentifiable, ICommerceItem, ServerData.Items.IItem
{
	public int id;
	public string symbol;
	public ServerData.Items.ItemType type;
	public string name;
	public string description;
	public ImageRef icon;

	/// <summary>
	/// Returns null when the dictionary has no type key or the type matches none of the seven
	/// cases. For example, a type of Teleport yields an empty TeleportArchetype for the serializer
	/// to fill.
	/// </summary>
	public static ItemArchetype Factory( IDictionary<string, object> dict )
	{
		ItemArchetype archetype = null;

		object typeObject;
		if (dict.TryGetValue("type", out typeObject))
		{
			ServerData.Items.ItemType itemType = (ServerData.Items.ItemType) System.Enum.ToObject(typeof(ServerData.Items.ItemType), typeObject);
	
			switch (itemType)
			{
			case ServerData.Items.ItemType.Manual:
				archetype = new ManualArchetype();
				break;
			case ServerData.Items.ItemType.TimerSpeedup:
				archetype = new TimerSpeedupArchetype();
				break;
			case ServerData.Items.ItemType.MarchSpeedBoost:
				archetype = new MarchSpeedBoostArchetype();
				break;
			case ServerData.Items.ItemType.RaidingPartyRecall:
				archetype = new RaidingPartyRecallArchetype();
				break;
			case ServerData.Items.ItemType.Teleport:
				archetype = new TeleportArchetype();
				break;
			case ServerData.Items.ItemType.ResourceCrate:
				archetype = new ResourceCrateArchetype();
				break;
			case ServerData.Items.ItemType.PeaceShield:
				archetype = new PeaceShieldArchetype();
				break;
			}
		}


		return archetype;
	}
	#region ISerializeIdentifiable implementation
	public long SerializationID
	{
		get
		{
			return id;
		}
	}
	#endregion

	#region IItem implementation
	public int ArchetypeId
	{
		get
		{
			return id;
		}
	}
	
	public string Symbol
	{
		get
		{
			return symbol;
		}
	}
	
	public ServerData.Items.ItemType Type
	{
		get
		{
			return type;
		}
	}
	
	public string Name
	{
		get
		{
			return name;
		}
	}
	
	public string Description
	{
		get
		{
			return description;
		}
	}
	
	public ImageRef Icon
	{
		get
		{
			return icon;
		}
	}
	
	public int AmountPerPremiumCurrency
	{
		get
		{
			return -1;
		}
	}
	#endregion

	/// <summary>
	/// Virtual so that subclasses can add their own keys after these base fields.
	/// </summary>
	public virtual void Serialize( IStreamSerializer s )
	{
		s.Serialize( "id", ref id );
		s.Serialize( "symbol", ref symbol );
		s.SerializeEnum( "type", ref type );
		s.Serialize( "name", ref name );
		s.Serialize( "description", ref description );
		s.Serialize( "icon", ref icon );
	}
	
	#region ISerializeIdentifiable implementation
	/// <summary>
	/// Always false, so ItemArchetypeCache re-requests only archetypes that are absent, never ones
	/// it already holds.
	/// </summary>
	public bool IncompleteSerialization { get { return false; } }
	#endregion

	public ICommerceCost MakeCost(int amount)
	{
		return new CommerceCost(this, amount);
	}
	public ICommerceCost MakeBalance()
	{
		// The amount is the quantity the current character holds, as reported by
		// Character.Instance.
		return new CommerceCost(this, Character.Instance.GetItemQuantity(this));
	}

	/// <summary>
	/// Rescans the store on every call, since it delegates to DirectPurchaseListing.
	/// </summary>
	public bool IsDirectPurchasable()
	{
		return DirectPurchaseListing() != null;
	}

	/// <summary>
	/// Returns the first listing that has an offer granting exactly one entry whose spec equals
	/// this symbol. Returns null when the item_store store is missing or nothing matches.
	/// </summary>
	public TalreRia.Listing DirectPurchaseListing()
	{
		TalreRia.Store itemStore = Account.Instance.offers.FindStore("item_store");
		if (itemStore != null)
		{
			for (int i = 0; i < itemStore.listings.Count; ++i)
			{
				TalreRia.Listing listing = itemStore.listings[i];
				for (int j = 0; j < listing.offers.Count; ++j)
				{
					TalreRia.Offer offer = listing.offers[j];
					if (offer.obtain.Count == 1 && offer.obtain[0].spec == symbol)
					{
						return listing;
					}
				}
			}
		}
		return null;
	}
}
