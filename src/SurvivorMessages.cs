/*
 * Static senders for survivor server calls. Most build a POST through the NetMsg builder with the
 * success and error callbacks, add id or tier parameters and send it. Delete uses a NetMsg.Post
 * overload that takes the callbacks and a single key and value directly.
 */
using UnityEngine;

public static class SurvivorMessages
{
    public static void FindRecruits(int tierId, SurvivorBase.Class[] classes, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        var getMessage = NetMsg.Post("survivor/find_recruits")
            				   .OnSuccess(success).OnError(error)
            				   .Param("tier", tierId);
        
        // The templates array is only added when classes is not null, so null searches without it.
        if(classes != null) getMessage.ArrayParam("templates", classes);
            
        getMessage.Send();
    }
    
    public static void StealFromRecruit(int id, int tierId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("survivor/steal_from_recruit").OnSuccess(success).OnError(error).Param("id", id).Param("tier", tierId).Send();
    }
    
    public static void Acquire(int id, int tierId, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("survivor/acquire").OnSuccess(success).OnError(error).Param("id", id).Param("tier", tierId).Send();
    }

    public static void AcquireCouncil(int id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        NetMsg.Post("survivor/acquire_council").OnSuccess(success).OnError(error).Param("id", id).Send();
    }
    
    public static void Delete(int survivor_id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // The id goes over as a string through this overload, and no Send call follows here.
        NetMsg.Post("survivor/delete",success,error,"id", survivor_id.ToString());
    }
    
    public static void Upgrade(int id, bool commander, int talent_id, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
   	{
       	NetMsg.Post("survivor/upgrade").OnSuccess(success).OnError(error)
           .Param("id", id)
           .Param("commander", commander ? "t" : "f")
           .Param("talent_id", talent_id)
           .Send();
   	}
}
