/*
 * One mission type's progress level, identified by Id for list serialization. The level is read
 * from "level" after the id and the type.
 */
using ServerData.Map.Nodes;
using static JsonSerializable;

namespace ServerData.MissionProgresses
{
    public class MissionProgress : ISerializable, ISerializeIdentifiable
    {
      public int Id;
      public MissionType Type;
      public int Level;

      public long SerializationID
      {
          get { return Id; }
      }

      public void Serialize(IStreamSerializer s)
      {
        s.Serialize("id", ref Id);
        s.SerializeEnum("type", ref Type);

        int oldLevel = 0;
        if( s.Serialize("level", ref Level) && (oldLevel > Level))
          Level = oldLevel;
      }
    }
}
