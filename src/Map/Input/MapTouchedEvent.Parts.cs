using Map.Tiles.Objects;

namespace Map.Input
{
    public partial class MapTouchedEvent
    {
        /// <summary>
        /// A touch on a selectable map object; the touched position is the object's own.
        /// </summary>
        public MapTouchedEvent(IMapSelectableObject touchedObject)
        {
            TouchedObject = touchedObject;
            TouchedPosition = touchedObject.Position;
        }

        /// <summary>
        /// Null when the touch found no selectable object, which makes it a touch on a tile.
        /// </summary>
        public IMapSelectableObject TouchedObject { get; private set; }
    }
}
