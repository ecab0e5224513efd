/*
 * Inspector component describing one map landmark through a serializable Entry, plus a holder that
 * maps the medical, police and gun shop landmark types to their base prefabs. Entry's Serialize
 * passes its type, name key, symbol and world tile through the stream serializer by field name.
 */
using UnityEngine;
using Validation;

public class LandmarkData : MonoBehaviour
{
	[System.Serializable]
	public class LandmarkBasePrefabs
	{
		/// <summary>
		/// Each prefab field carries a required-validation attribute with its own message.
		/// </summary>
		[Required("Landmark base prefab missing medical prefab")]
		public PlayerBase    medical;
		[Required("Landmark base prefab missing police prefab")]
		public PlayerBase    police;
		[Required("Landmark base prefab missing gun shop prefab")]
		public PlayerBase    gunShop;

		/// <summary>
		/// Only the three types with a prefab field map to a base; every other type, Invalid
		/// included, yields null.
		/// </summary>
		public PlayerBase GetBase(Entry.LandmarkType t)
		{
			switch(t)
			{
				case Entry.LandmarkType.Medical:  return medical;
				case Entry.LandmarkType.Police:   return police;
				case Entry.LandmarkType.GunShop:  return gunShop;
			}

			return null;
		}
	}

	[System.Serializable]
	public class Entry : JsonSerializable.ISerializable
	{
		public enum LandmarkType
		{
			Medical,
			Police,
			GunShop,
			Library,
			Kingdom,
			Sanctuary,
			Hilltop,
			Alexandria,
			Roosevelt_Island,
			Lincoln_Memorial,
			White_House,
			Pentagon,
			Nationals_Park,
			Reagon_Washington_Airport,
			St_Elizabeths_Hospital,
			DC_Correctional_Facility,
			/// <summary>
			/// Fixed at 999, so adding types before it leaves its value unchanged.
			/// </summary>
			Invalid = 999,
		}

		public LandmarkType        type;
		public string              localizedNameKey;

		[Header("This symbol associates this landmarks map presence with server-side data which drives player interaction. Talk to a designer for server side support.")]
		public string              uniqueSymbol;
		[HideInInspector]
		public WorldTile           worldTile;

		/// <summary>
		/// Defaults to a 15 by 15 area centred at the origin.
		/// </summary>
		public Vector2 lockoutSize = new Vector2(15.0f, 15.0f);
		public Vector2 lockoutCenter = new Vector2(0.0f, 0.0f);

		/// <summary>
		/// Only these four fields go through the serializer; lockoutSize and lockoutCenter keep
		/// their inspector values. The type goes through SerializeEnum and the tile is serialized
		/// inline.
		/// </summary>
		public void Serialize(JsonSerializable.IStreamSerializer s)
		{
			s.SerializeEnum("type", ref type);
			s.Serialize("localizedNameKey", ref localizedNameKey);
			s.Serialize("uniqueSymbol", ref uniqueSymbol);
			s.SerializeInline("worldTile", ref worldTile);
		}
	}

	public Entry entry = new Entry();
}
