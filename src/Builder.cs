/*
 * Holds a builder's id, its owned or rented type and its rented time, read or written through the
 * stream serializer. Its current job is found through the character's Timer list, keyed by owner
 * type Builder and the builder id. TimerOwnerData records the job's action and building ids inside
 * such a timer. TimerForBuilding searches the same list from the building side. MakeProducer
 * returns an ITimedActionStarter that prices a building's next level by its tangible resources and
 * time requirement.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;
using ServerData.Commerce;
using UnityEngine;
using AlvaTra;
using ServerData.Buildings;

public class Builder : ISerializable, ISerializeIdentifiable
{
    public int id;
    public BuilderType builderType;
    public Timestamp secondsRemaining;
    /// <summary>
    /// The builder id doubles as the serialization identity.
    /// </summary>
    public long SerializationID { get { return id; } }

    public void Serialize(IStreamSerializer s)
    {
        s.Serialize("id", ref id);
        s.SerializeEnum("builder_type", ref builderType);
        s.SerializeTimestamp("rent_seconds_remaining", ref secondsRemaining);
    }

    public bool HasTimer()
    {
        return GetTimer() != null;
    }

    public bool HasRentedTime()
    {
        return builderType == BuilderType.Rented && secondsRemaining.SecondsFromNow > 0;
    }

    public bool HasEnoughRentedTimeToBuild(int amount)
    {
        // An owned builder always qualifies. A rented one needs strictly more seconds left than
        // the amount, so exactly equal fails.
        return builderType == BuilderType.Owned || (builderType == BuilderType.Rented && secondsRemaining.SecondsFromNow > amount);
    }

    public int GetTimeDeltaForBuild(int timeRequirement)
    {
        // Owned builders give 0. For rented ones the gap is taken as an absolute value: 100 s left
        // against 150 needed gives 50, and so does 200 left.
        return builderType == BuilderType.Owned ? 0 : Mathf.CeilToInt(Math.Abs(secondsRemaining.SecondsFromNow - timeRequirement));
    }

    public Timer GetTimer()
    {
        return Character.Instance.TimerFor(Timer.OwnerType.Builder, id);
    }

    public class TimerOwnerData : ISerializable, Timer.BaseOwnerData
    {
        public string action = null;
        public int buildingDescID;
        public int buildingID;

        public static string UPGRADE_ACTION = "upgrade";
        public static string DEMOLISHING_ACTION = "demolish";

        public virtual void Serialize(IStreamSerializer s)
        {
            s.Serialize("action", ref action);
            s.Serialize("desc_id", ref buildingDescID);
            s.Serialize("building_id", ref buildingID);
        }

        public bool IsUpgrading
        {
            // The action string is compared directly, so a null action makes both IsUpgrading and
            // IsDemolishing false.
            get { return UPGRADE_ACTION == action; }
        }

        public bool IsDemolishing
        {
            get { return DEMOLISHING_ACTION == action; }
        }
    }

    public IBuilding GetBuilding()
    {
        Timer timer = GetTimer();
        if (timer == null)
        {
            throw new Exception(string.Format("There is not currently a building for a builder with an Id of '{0}'", id));
        }

        // Throws when no timer exists. Otherwise the timer's owner data is cast to TimerOwnerData
        // to find the building.
        return Character.Instance.BuildingManager.GetBuilding(((TimerOwnerData)timer.ownerData).buildingID);
    }

    public static Timer TimerForBuilding(int buildingId)
    {
        List<Timer> timers = Character.Instance.timers;
        for (int i = 0; i < timers.Count; i++)
        {
            Timer timer = timers[i];
            if (timer.ownerType != Timer.OwnerType.Builder)
            {
                continue;
            }
            
            // Builder timers are cast to TimerOwnerData, and the first one with a matching
            // building id wins.
            TimerOwnerData data = (TimerOwnerData)timer.ownerData;
            if (data.buildingID == buildingId)
            {
                return timer;
            }
        }

        return null;
    }
    
    public static Timer.BaseOwnerData SerializeTimerData(IStreamSerializer s)
    {
        TimerOwnerData data = new TimerOwnerData();
        // Reads the nested data object into a fresh TimerOwnerData.
        s.Serialize("data", ref data);
        return data;
    }

    public bool IsBuildOngoing()
    {
        Timer timer = GetTimer();
        return timer != null && timer.IsIncomplete;
    }

    public bool IsBusy()
    {
        // Busy means a timer exists or the rented time has run out. An owned builder without a
        // timer is free.
        return HasTimer() || (builderType == BuilderType.Rented && secondsRemaining.SecondsFromNow <= 0);
    }

    public ITimedActionStarter MakeProducer(IBuilding building)
    {
        return new Producer { building = building };
    }

    private class Producer : ITimedActionStarter
    {
        public IBuilding building;
        public void ProductionCosts(ref IList<ICommerceCost> costs, int _amount = 1)
        {
            // The list passed in is replaced, and the amount is ignored.
            costs = TangibleCosts();
        }

        public int ProductionTime(int amount = 1)
        {
            BuildingDesc.ResourceRequirement requirement = building.NextDescLevel().GetTimeRequirement();
            // With no time requirement on the next level, production takes 0 seconds.
            return requirement == null ? 0 : requirement.amount;
        }

        private IList<ICommerceCost> TangibleCosts()
        {
            List<ICommerceCost> list = new List<ICommerceCost>();
            BuildingDesc.ResourceRequirement[] reqs = building.NextDescLevel().resourceRequirements;
            if (reqs != null)
            {
                for (int i = 0; i < reqs.Length; i ++)
                {
                    // Only tangible resources become costs.
                    if (reqs[i].Resource.Tangible)
                    {
                        list.Add(reqs[i].MakeCost());
                    }
                }
            }

            return list;
        }
    }
}
