/*
 * Map node for a resource deposit: its resource type and amount. GetResourceDescription translates
 * the node's own ResourceType into the game-data resource description of the same name.
 */
using Core.Utility.GameEvents;
using static JsonSerializable;
using ServerData.GameData;
using UI.Notifications;
using UI.HUD;

namespace ServerData.Map.Nodes
{
	public class ResourceNode : NodeData
    {
        public enum ResourceType
        {
            /// <summary>
            /// Invalid is the first member, so it is the default value and the value OnRecycle
            /// restores.
            /// </summary>
            Invalid,
            Salvage,
            Fuel,
            Food,
            Lumber
        }
        
        public ResourceType Resource;
        public int Value;

        public override void Serialize(IStreamSerializer s)
        {
            base.Serialize(s);
            // The amount comes from "resource_amount" and the type from "resource_type".
            s.Serialize("resource_amount", ref Value);
            s.SerializeEnum("resource_type", ref Resource);
        }

        public override void OnRecycle()
        {
            // Clears the amount and type before the base resets the shared node fields.
            Value = 0;
            Resource = ResourceType.Invalid;

            base.OnRecycle();
        }

        public ResourceDescription GetResourceDescription()
        {
            // Each named type maps to the matching ResourceDescription.Type, and any other value
            // asks game data for the Invalid description.
            switch (Resource)
            {
                case ResourceType.Food:
                    return global::GameData.Instance.GetResource(ResourceDescription.Type.Food);
                case ResourceType.Fuel:
                    return global::GameData.Instance.GetResource(ResourceDescription.Type.Fuel);
                case ResourceType.Lumber:
                    return global::GameData.Instance.GetResource(ResourceDescription.Type.Lumber);
                case ResourceType.Salvage:
                    return global::GameData.Instance.GetResource(ResourceDescription.Type.Salvage);
                default:
                    return global::GameData.Instance.GetResource(ResourceDescription.Type.Invalid);
            }
        }
    }
}
