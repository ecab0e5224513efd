/*
 * Game event carrying a world-space touch; built from a position alone, its TouchedObject is null
 * and HasTouchedObject is false.
 */
using Core.Utility.GameEvents;
using UnityEngine;

namespace Map.Input
{
    public partial class MapTouchedEvent : GameEvent
    {
        public MapTouchedEvent(Vector3 touchPosition)
        {
            TouchedObject = null;
            TouchedPosition = touchPosition;
        }

        public Vector3 TouchedPosition { get; private set; }

        public bool HasTouchedObject
        {
            get { return (TouchedObject != null); }
        }
    }
}
