/*
 * Read-only pair of the landmark list and the character that MarkerController reads to spawn the
 * overview map markers.
 */
using ServerData.Landmark;

namespace Assets.AlvaTra.OverviewMap
{
    public class OverviewMapModel : IOverviewMapModel
    {
        public OverviewMapModel(Landmarks landmarks, Character aCharacter)
        {
            Landmarks = landmarks;
            Character = aCharacter;
        }

        public Landmarks Landmarks { get; private set; }

        public Character Character { get; private set; }
    }
}
