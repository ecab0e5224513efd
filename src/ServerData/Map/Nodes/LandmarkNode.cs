/*
 * Map node for a landmark: its name, its type enum and an id used to look up its description in
 * game data.
 */
using Core.Utility.GameEvents;
using static JsonSerializable;
using ServerData.GameData;
using UI.Notifications;

namespace ServerData.Map.Nodes
{
	public class LandmarkNode : NodeData
	{
        public string LandmarkName;
		public LandmarkData.Entry.LandmarkType Landmark;
        public int LandmarkDescriptionId;

        public override void Serialize(IStreamSerializer s)
        {
            base.Serialize(s);
            s.Serialize("name", ref LandmarkName);
            s.SerializeEnum("type", ref Landmark);
            s.Serialize("landmark_id", ref LandmarkDescriptionId);
        }

        public override void OnRecycle()
        {
            // Returns the name and type to their empty and Invalid values before the base reset.
            LandmarkName = string.Empty;
            Landmark = LandmarkData.Entry.LandmarkType.Invalid;
            base.OnRecycle();
        }

        public Landmark.Landmark GetDescription()
        {
            // Looks up the description by landmark_id in the global game data.
            return global::GameData.Instance.landmarks.FindById(LandmarkDescriptionId);
        }

	}
}
