using System;
using UnityEngine;

namespace Offers {
	/// <summary>
	/// The offer display prefabs, each under the name a listing gives in its "render_component"
	/// client data.
	/// </summary>
	[CreateAssetMenu]
	public class OffersDisplayPrefabGroup : ScriptableObject
	{
		/// <summary>
		/// One name-to-prefab pair. Entries are set in the inspector.
		/// </summary>
		[Serializable]
		public class OfferDisplayPrefab
		{
			public string key;
			public OfferDisplay prefab;
		}

		public OfferDisplayPrefab[] offerDisplayPrefabs;

		/// <summary>
		/// The first entry with the key wins; an unknown key gives null.
		/// </summary>
		public OfferDisplay GetOfferDisplayPrefab( string key )
		{
			for( int i = 0; i < offerDisplayPrefabs.Length; i++ )
			{
				if( offerDisplayPrefabs[ i ].key == key )
				{
					return offerDisplayPrefabs[ i ].prefab;
				}
			}
			return null;
		}
	}
}
