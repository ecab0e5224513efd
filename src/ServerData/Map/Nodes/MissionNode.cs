/*
 * Map node for a mission. It stores the mission id and resolves the description from global game
 * data on each access.
 */
using Core.Utility.GameEvents;
using static JsonSerializable;
using UI.Notifications;
using ServerData.GameData;
using UI.HUD;

namespace ServerData.Map.Nodes
{
	public class MissionNode : NodeData
	{
		public int MissionId;

		public override void Serialize(IStreamSerializer s)
		{
		    base.Serialize(s);
			s.Serialize("mission_id", ref MissionId);
		}

        /// <summary>
        /// Base OnRecycle is called here.
        /// </summary>
        public override void OnRecycle()
        {
            base.OnRecycle();
            // The id is cleared after the base reset.
            MissionId = 0;
        }

        /// <summary>
        /// Resolved on every read, so the result follows whatever MissionId holds at that moment.
        /// </summary>
        public MissionDescription MissionDescription { get { return global::GameData.Instance.GetMissionDescription(MissionId); } }
	}
}
