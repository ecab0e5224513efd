/*
 * Holds the client's list of item archetypes, filled by the polymorphic serializer with
 * ItemArchetype.Factory choosing the subclasses. Lookups scan the list linearly by id, symbol,
 * type or runtime class. The WithArchetype methods first check the list and ask the server through
 * ItemMessages.Description for ids that are missing or flagged incomplete. They then hand the
 * results to a callback, either at once or after the reply. Several queries also filter by whether
 * an archetype has a direct purchase listing.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;
using static NetMsg;
using ServerData.Items;
using UnityEngine;
using UnityEngine.Assertions;

[NetMsgRegister("item_archetype_cache")]
public sealed class ItemArchetypeCache : RootObject, ISerializable, ISerializeIdentifiable
{
	private static ItemArchetypeCache _sInstance;
	
	public int id;
	public List<ItemArchetype> archetypes = new List<ItemArchetype>();
	
	#region ISerializeIdentifiable implementation
	public long SerializationID
	{
		get
		{
			return id;
		}
	}
	#endregion

	/// <summary>
	/// Resolved lazily and cached; while the lookup returns null, it is retried on each access.
	/// </summary>
	public static ItemArchetypeCache Instance
	{
		get
		{
			if( _sInstance == null )
				_sInstance = GetFirstAvailableInstance<ItemArchetypeCache>("item_archetype_cache");
			
			return _sInstance;
		}
	}

	public override string GetObjectTypeName()
	{
		return "item_archetype_cache";
	}

	public void Serialize( IStreamSerializer s )
	{
		s.SerializePolymorphicList("archetypes", ref archetypes, ItemArchetype.Factory);
	}
	
	public ItemArchetype FindArchetype( int id )
	{
		// Returns the first match or null; both overloads walk the whole list on each call.
		return archetypes.Find( a => { return a.id == id; });
	}
	
	public ItemArchetype FindArchetype( string symbol )
	{
		return archetypes.Find( a => { return a.symbol == symbol; });
	}
	
	/// <summary>
	/// Result slots line up with ids: for ids [3, 7] with only 3 cached, only 7 is requested, and
	/// slot 1 is looked up again once the reply arrives. The reply itself is not read, so slots
	/// still absent from the cache stay null. The callback runs synchronously when nothing needed
	/// requesting.
	/// </summary>
	public void WithArchetypes( IList<int> ids, Action<ItemArchetype[]> callback )
	{
		// Lets build a list of items that need to be requested
		List<int> idsToReqest = new List<int>();
		ItemArchetype[] reqArchetypes = new ItemArchetype[ids.Count];

		for( int idIndex=0; idIndex<ids.Count; idIndex++ )
		{
			reqArchetypes[idIndex] = FindArchetype(ids[idIndex]);
			if( reqArchetypes[idIndex] == null || reqArchetypes[idIndex].IncompleteSerialization )
				idsToReqest.Add( ids[idIndex] );
		}
		
		// We've got some items that need to be requested before we can continue
		if( idsToReqest.Count > 0 )
		{
			ItemMessages.Description( idsToReqest.ToArray(), delegate( Response response )
			{
				// Only slots that were null are refreshed; an entry that was present but
				// incomplete keeps the reference found before the request.
				for( int idIndex=0; idIndex<reqArchetypes.Length; idIndex++ )
				{
					if( reqArchetypes[idIndex] == null )
						reqArchetypes[idIndex] = FindArchetype(ids[idIndex]);
				}

				callback( reqArchetypes );
			});
		}
		else
		{
			// We have all the archetypes already
			callback( reqArchetypes );
		}
	}
	
	/// <summary>
	/// Same flow as the int overload, keyed by symbol instead of id.
	/// </summary>
	public void WithArchetypes( IList<string> ids, Action<ItemArchetype[]> callback )
	{
		// Lets build a list of items that need to be requested
		List<string> idsToReqest = new List<string>();
		ItemArchetype[] reqArchetypes = new ItemArchetype[ids.Count];
		
		for( int idIndex=0; idIndex<ids.Count; idIndex++ )
		{
			reqArchetypes[idIndex] = FindArchetype(ids[idIndex]);
			if( reqArchetypes[idIndex] == null || reqArchetypes[idIndex].IncompleteSerialization )
				idsToReqest.Add( ids[idIndex] );
		}
		
		// We've got some items that need to be requested before we can continue
		if( idsToReqest.Count > 0 )
		{
			ItemMessages.Description( idsToReqest.ToArray(), delegate( Response response )
			{
				for( int idIndex=0; idIndex<reqArchetypes.Length; idIndex++ )
				{
					if( reqArchetypes[idIndex] == null )
						reqArchetypes[idIndex] = FindArchetype(ids[idIndex]);
				}
				
				callback( reqArchetypes );
			});
		}
		else
		{
			// We have all the archetypes already
			callback( reqArchetypes );
		}
	}
	
	/// <summary>
	/// Single-id form: the callback gets whatever the cache holds after the reply, which may be
	/// null.
	/// </summary>
	public void WithArchetype( int id, Action<ItemArchetype> callback )
	{
		ItemArchetype archetype = FindArchetype(id);
		
		if( archetype == null || archetype.IncompleteSerialization )
		{
			ItemMessages.Description( new int[]{ id }, delegate( Response response )
			{
				callback( FindArchetype(id) );
			});
		}
		else
		{
			callback( archetype );
		}
	}

	/// <summary>
	/// Returns the first Manual-type archetype that the survivor accepts through ManualMatches, or
	/// null.
	/// </summary>
	public ManualArchetype ManualForSurvivor( SurvivorBase survivor )
	{
		for( int i=0; i<archetypes.Count; i++ )
		{
			ItemArchetype item = archetypes[i];

			if( item.type == ItemType.Manual )
			{
				ManualArchetype manual = item as ManualArchetype;
				if( survivor.ManualMatches(manual) )
					return manual;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Invalid acts as no filter and returns a copy of the whole list; any other type returns only
	/// exact matches.
	/// </summary>
	public IList<ItemArchetype> GetArchetypes( ItemType type )
	{
		if( type != ItemType.Invalid )
		{
			List<ItemArchetype> values = new List<ItemArchetype>();
			for( int i=0; i<archetypes.Count; i++ )
			{
				if( archetypes[i].type == type )
					values.Add(archetypes[i]);
			}
			return values;
		}
		
		return new List<ItemArchetype>(archetypes);
	}
	
	/// <summary>
	/// Filters by runtime class, so subclasses of T are included.
	/// </summary>
	public IList<T> GetArchetypes<T>() where T : ItemArchetype
	{
		List<T> values = new List<T>();
		for( int i=0; i<archetypes.Count; i++ )
		{
			T archetype = archetypes[i] as T;
			if( archetype != null )
				values.Add(archetype);
		}
		return values;
	}

	/// <summary>
	/// Invalid matches every type; each candidate then costs a full store scan in
	/// IsDirectPurchasable.
	/// </summary>
	public IList<ItemArchetype> GetDirectPurchaseArchetypes(ItemType type)
	{
		List<ItemArchetype> values = new List<ItemArchetype>();
		for (int i = 0; i < archetypes.Count; i++)
		{
			if (type == ItemType.Invalid || archetypes[i].type == type)
			{
				if (archetypes[i].IsDirectPurchasable())
					values.Add(archetypes[i]);
			}
		}
		return values;
	}

	public IList<ItemArchetype> GetDirectPurchaseArchetypes(IList<ItemType> itemTypes)
	{
		List<ItemArchetype> values = new List<ItemArchetype>();
		for (int i = 0; i < archetypes.Count; i++)
		{
			// An empty list, or one containing Invalid, matches every type.
			if (itemTypes.Contains(ItemType.Invalid) || itemTypes.Count == 0 || itemTypes.Contains(archetypes[i].type))
			{
				if (archetypes[i].IsDirectPurchasable())
					values.Add(archetypes[i]);
			}
		}

		return values;
	}
}
