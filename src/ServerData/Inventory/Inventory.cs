/*
 * Holds the player's inventory items and notifies InventoryChanged listeners when the list
 * changes. Deserialization builds items through ItemFactory.CreateItem. Lookups match by archetype
 * id or item type with a linear scan.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Items;
using UnityEngine.Assertions;

namespace ServerData.Inventory
{
	public class Inventory : ISerializable, IInventory
	{
		private List<IInventoryItem> _Items = new List<IInventoryItem>();
		
		public event InventoryChangedHandler InventoryChanged;
		public IList<IInventoryItem> Items { get{ return _Items; } }
		
		public void Serialize( IStreamSerializer s )
		{
			// The event fires only when the polymorphic list call returns true.
			if( s.SerializePolymorphicList("items", ref _Items, ItemFactory.CreateItem) )
			{
				SendChangedEvent();
			}
		}
		
		public void AddItem( IInventoryItem newItem )
		{
			_Items.Add(newItem);
			SendChangedEvent();
		}
		
		public void RemoveItem( IInventoryItem itemToRemove )
		{
			// No event is raised when the item was not in the list.
			if( _Items.Remove(itemToRemove) )
				SendChangedEvent();
		}

		public IInventoryItem FindItemByArchetype( IItem item )
		{
			return FindItemByArchetypeId( item.ArchetypeId );
		}

		public IInventoryItem FindItemByArchetypeId( int archetypeId )
		{
			// Archetype id 0 never matches and returns null without scanning.
			if( archetypeId != 0 )
			{
				for( int i=0; i<Items.Count; i++ )
				{
					if( _Items[i].ArchetypeId == archetypeId )
						return _Items[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first matching item's quantity, or 0 when none is held.
		/// </summary>
		public int GetItemQuantity( IItem archetype )
		{
			IInventoryItem item = FindItemByArchetype( archetype );
			if( item != null )
			{
				return item.Quantity;
			}

			return 0;
		}

		public int GetItemQuantity( int archetypeId )
		{
			IInventoryItem item = FindItemByArchetypeId( archetypeId );
			if( item != null )
			{
				return item.Quantity;
			}

			return 0;
		}
		
		public IList<IInventoryItem> GetItemsByType( ItemType type )
		{
			// Invalid means no filter and returns a copy of all items.
			if( type != ItemType.Invalid )
			{	
				List<IInventoryItem> items = new List<IInventoryItem>();
				for( int i=0; i<Items.Count; i++ )
				{
					if( _Items[i].Type == type )
						items.Add( _Items[i] );
				}
				return items;
			}
			
			return new List<IInventoryItem>(Items);
		}
		
		public IList<IInventoryItem> GetItemsByTypes( IList<ItemType> types )
		{
			// A null or empty list, or one containing Invalid, returns a copy of all items;
			// otherwise it returns only items whose type is in the list.
			if( types != null && !types.Contains(ItemType.Invalid) && types.Count > 0 )
			{
				IList<IInventoryItem> items = new List<IInventoryItem>();
				
				for( int i=0; i<Items.Count; i++ )
				{
					if( types.Contains(Items[i].Type) )
						items.Add(Items[i]);
				}
				
				return items;
			}
			
			return new List<IInventoryItem>(Items);
		}
		
		private void SendChangedEvent()
		{
			if( InventoryChanged != null )
				InventoryChanged(this);
		}
	}
}
