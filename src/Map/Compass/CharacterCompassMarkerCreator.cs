/*
 * In Start, creates a compass marker for Character.Instance and registers it with the compass
 * controller, so both references and the character must exist by then.
 */
using UnityEngine;

namespace Map.Compass
{
    /// <summary>
    /// Needed to prevent creation dependencies in CompassMarkerFactory.
    /// </summary>
    public class CharacterCompassMarkerCreator : MonoBehaviour
    {
        public CompassMarkerFactory MarkerFactory;
        public CompassController CompossController;

        private CharacterCompassMarker CharacterMarker;

        private void Start()
        {
            CharacterMarker = MarkerFactory.CreateCharacterMarker(Character.Instance);
            CompossController.AddMarker(CharacterMarker);
        }
    }
}
