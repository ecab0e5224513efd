/*
 * Holds per-type mission progress read from the "mission_progresses" list and answers whether a
 * mission level may be attempted.
 */
using System.Collections.Generic;
using ServerData.Map;
using ServerData.Map.Nodes;
using static JsonSerializable;

namespace ServerData.MissionProgresses
{
    public class MissionProgresses : ISerializable
    {
      private List<MissionProgress> _Progresses = new List<MissionProgress>();

      public IList<MissionProgress> Progresses
      {
        get { return _Progresses; }
      }

      public void Serialize(IStreamSerializer s)
      {
        s.SerializeList("mission_progresses", ref _Progresses);
      }

      public int ProgressForType(MissionType type)
      {
          for (int index = 0; index < _Progresses.Count; ++index)
          {
              if (_Progresses[index].Type == type)
              {
                  return _Progresses[index].Level;
              }
          }
          // Types with no progress entry count as level 1, so their level-1 missions stay
          // attemptable.
          return 1;
      }

      public bool CanAttemptMission( MissionType type, int level )
      {
          // For example, progress 3 allows levels 1 to 3 and refuses level 4.
          return level <= ProgressForType( type );
      }
    }
}
