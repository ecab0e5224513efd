/*
 * Client side of resource production claims. ProductionClaim and EphemeralWrapper read the
 * production_claim data, and Claim posts a building id to resource_production/claim with the given
 * callbacks.
 */
using static JsonSerializable;

public static class ResourceProductionMessages
{
    public class ProductionClaim : ISerializable
    {
        public ResourceDescription.Type       resourceType;
        public ResourceDescription resource;
        public int amount;

        public void Serialize(IStreamSerializer s)
        {
            // The resource description is looked up only when the enum call reports true.
            if(s.SerializeEnum("resource_type", ref resourceType)) resource = GameData.Instance.GetResource(resourceType);
            s.Serialize("amount", ref amount);
        }
    }  
    
    public class EphemeralWrapper : ISerializable
    {
        public ProductionClaim productionClaim;

        public void Serialize(IStreamSerializer s)
        {
            s.Serialize("production_claim", ref productionClaim);
        }
    }
    
    public static void Claim(int buildingID, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Builder builder = NetMsg.Post("resource_production/claim")
            .OnSuccess(success)
            .OnError(error)
            .Param("building_id", buildingID);
        builder.Send();
    }
}
