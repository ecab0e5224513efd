/*
 * Represents one owned stack as the server sends it: instance id, quantity, archetype id and
 * expiration. Descriptive properties such as Symbol, Type, Name, Description and Icon are read
 * from the archetype that ItemArchetypeCache finds by archetype id.
 */
using static JsonSerializable;
using ServerData.Commerce;

namespace ServerData.Items
{
	[System.Serializable]
	public class Item : ISerializable, ISerializeIdentifiable, ICommerceItem, IInventoryItem, IItem
	{
		public int Id;
		/// <summary>
		/// Starts at 1 before any deserialization writes it.
		/// </summary>
		public int _quantity = 1;
		public int _archetypeId;
		public Timestamp _expiration;
		private ItemArchetype _archetype;

		/// <summary>
		/// Looked up on first use and kept once found. While the cache has no match it stays null
		/// and is looked up again on the next access.
		/// </summary>
		protected ItemArchetype Archetype
		{
			get
			{
				_archetype = _archetype ?? ItemArchetypeCache.Instance.FindArchetype(ArchetypeId);
				return _archetype;
			}
		}

		#region ISerializeIdentifiable implementation
		public long SerializationID
		{
			get
			{
				return Id;
			}
		}
		#endregion
		
		#region IInventoryItem implementation
		public int Quantity
		{
			get
			{
				return _quantity;
			}
		}
		
		public Timestamp Expiration
		{
			get
			{
				return _expiration;
			}
		}
		#endregion
		
		#region IItem implementation
		public int ArchetypeId
		{
			get
			{
				return _archetypeId;
			}
		}
		
		public string Symbol
		{
			get
			{
				return Archetype.symbol;
			}
		}
		
		public ItemType Type
		{
			get
			{
				return Archetype.type;
			}
		}
		
		public string Name
		{
			get
			{
				return Archetype.name;
			}
		}
		
		public string Description
		{
			get
			{
				return Archetype.description;
			}
		}
		
		public ImageRef Icon
		{
			get
			{
				return Archetype.icon;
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
		/// Only instance fields are written here; archetype details come from the cache.
		/// </summary>
		public virtual void Serialize( IStreamSerializer s )
		{
			s.Serialize( "id", ref Id );
			s.Serialize( "quantity", ref _quantity );
			s.Serialize( "archetype_id", ref _archetypeId );
			s.SerializeTimestamp( "expiration", ref _expiration );
		}
	}
}
