/*
 * Spawns overview map markers from the pooled HidePool singleton, fills them from the character or
 * a landmark and returns them as IMarker. RecycleMarker hands their GameObjects back to the same
 * pool.
 */
using ServerData.Landmark;
using UnityEngine;
using Validation;

namespace Assets.AlvaTra.OverviewMap
{
    public class MarkerFactory : MonoBehaviour
    {
        [HeaderAttribute("Marker Prefabs")]
        [Required("MarkerFactory missing Player Prefab")]
        public GameObject myCharacterPrefab;

        [Required("MarkerFactory missing Landmark Prefab")]
        public GameObject landmarkMarkerPrefab;

        public IMarker InstanceMyCharacterMarker(Character aCharacter)
        {
            // Both prefabs are checked in each spawn method, so a missing landmark prefab also
            // stops the character marker. A null result then reaches MapView.AddMarker.
            if (SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance == null || myCharacterPrefab == null || landmarkMarkerPrefab == null)
            {
                return null;
            }

            // The prefab must carry MyCharacterMarker. Otherwise GetComponent yields null and
            // SetData throws.
            GameObject marker = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(myCharacterPrefab.gameObject);
            MyCharacterMarker characterMarker = marker.GetComponent<MyCharacterMarker>();
            characterMarker.SetData(aCharacter);
            return characterMarker;
        }

        public IMarker InstanceLandmarkMarker(Landmark aLandmark)
        {
            if (SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance == null || myCharacterPrefab == null || landmarkMarkerPrefab == null)
            {
                return null;
            }

            GameObject marker = SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Spawn(landmarkMarkerPrefab.gameObject);
            var landmarkMarker = marker.GetComponent<LandmarkMarker>();
            landmarkMarker.SetData(aLandmark);
            return landmarkMarker;
        }

        public void RecycleMarker(IMarker marker)
        {
            // Recycling uses exists rather than instance. When there is no pool, the marker is
            // left as it is.
            if (SingletonMonoBehaviour<HidePool, CreateOnRequest>.exists)
            {
                SingletonMonoBehaviour<HidePool, CreateOnRequest>.instance.Recycle(marker.gameObject);
            }
        }
    }
}
