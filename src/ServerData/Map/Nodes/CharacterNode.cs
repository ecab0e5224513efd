/*
 * Map node for a character, adding the character id and the protection timestamp read from the
 * server.
 */
using static JsonSerializable;
using Core.Utility;

namespace ServerData.Map.Nodes
{
    public class CharacterNode : NodeData
    {
        public int CharacterId;
        public Timestamp ProtectedUntil;

        public override void Serialize(IStreamSerializer s)
        {
            base.Serialize(s);
            s.Serialize("character_id", ref CharacterId);
            s.SerializeTimestamp("protected_until", ref ProtectedUntil);
        }

        public override void OnRecycle()
        {
            // Resets the character id before the base clears the shared node fields.
            CharacterId = 0;
            base.OnRecycle();
        }

        public bool IsProtected { get { return ProtectedUntil.IsIncomplete; } }
    }
}
