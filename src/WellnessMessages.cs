/// <summary>
/// Builds and sends wellness requests. GetProductionBuilder returns an unsent wellness/produce
/// builder carrying the building id and the subject's id under its TroopTypeKey, with immediate
/// sent as t only when set. Produce sends that builder, and Eject posts the building id to
/// wellness/eject.
/// </summary>
public static class WellnessMessages {
    public static NetMsg.Builder GetProductionBuilder(int buildingId, ISurvivorBase subject, bool immediate, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
        var builder = NetMsg.Post("wellness/produce")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", buildingId)
            .Param(subject.TroopTypeKey, subject.Id());
        
        if(immediate) builder.Param("immediate", "t");
        
        return builder;
    }
    
    public static void Produce(int buildingId, ISurvivorBase subject, bool immediate, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
        GetProductionBuilder(buildingId, subject, immediate, success, error).Send();
    }
    
    public static void Eject(int buildingId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
        NetMsg.Post("wellness/eject")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", buildingId)
            .Send();
    }
}
