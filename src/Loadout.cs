/*
 * Holds a loadout's id, council id and survivor ids, and re-sorts the ids after each
 * deserialization so membership checks can use a binary search.
 */
using System;
using static JsonSerializable;
using static NetMsg;
using UnityEngine;

public class Loadout : ISerializable, ISerializeIdentifiable
{
	public int id;
	public int counciId;
	public int[] survivorIDs;

	#region ISerializeIdentifiable implementation
	public long SerializationID
	{
		get
		{
			return id;
		}
	}
	#endregion

	public void Serialize( IStreamSerializer s )
	{
		s.Serialize("id", ref id);
		s.Serialize("council_id", ref counciId);
		s.SerializeArray("survivor_ids", ref survivorIDs);
		Array.Sort(survivorIDs);
	}

	public bool ContainsSurvivor(int aSurvivorID)
	{
		// BinarySearch returns a non-negative index only on a hit, which depends on the ascending
		// sort done in Serialize.
		int result = Array.BinarySearch(survivorIDs, aSurvivorID);
		if (result >= 0)
			return true;

		return false;
	}
}
