/// <summary>
/// Static senders that ask the server to finish a timer by id. Complete and CompleteWithTalent post
/// to timer/complete, while ForceComplete and ForceCompleteWithTalent post to timer/force_complete.
/// The WithTalent variants also send talent_id. Each call sends immediately with the given success
/// and error callbacks.
/// </summary>
public static class TimerMessages {
    public static void Complete(int id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
        NetMsg.Post("timer/complete")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", id).Send();        
    }
    
    public static void ForceComplete(int id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error) {
        NetMsg.Post("timer/force_complete")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", id).Send();        
    }

    public static void CompleteWithTalent(int id, int talentId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("timer/complete")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", id)
            .Param("talent_id", talentId).Send();
    }

    public static void ForceCompleteWithTalent(int id, int talentId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("timer/force_complete")
            .OnSuccess(success)
            .OnError(error)
            .Param("id", id)
            .Param("talent_id", talentId).Send();
    }  
}
