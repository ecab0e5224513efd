/*
 * Spawns character compass markers from the DisablePool as children of this object and binds each
 * to a character; Recycle returns a marker by deactivating it.
 */
using UnityEngine;

namespace Map.Compass
{
	public class CompassMarkerFactory : MonoBehaviour
	{
		public CharacterCompassMarker CharacterMarker;

		public CharacterCompassMarker CreateCharacterMarker(Character character)
		{
			CharacterCompassMarker newMarker = SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.SpawnOnParent(CharacterMarker, transform);
			newMarker.SetCharacter(character);
			return newMarker;
		}

		public void Recycle(GameObject recycledObject)
		{
			SingletonMonoBehaviour<DisablePool, CreateOnRequest>.instance.Recycle(recycledObject);
		}
	}
}
