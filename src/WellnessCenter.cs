/*
 * Models a building with one occupant slot that restores one type of wellness points to a survivor
 * over time, priced in resources, time and a premium alternative. WellnessPlan gathers four
 * figures for one survivor: the point deficiency, the resource costs after the level's reduction,
 * the time cost, and the premium cost of finishing immediately, which includes converting those
 * resources. Producing and ejecting are server requests made by building id. The building action
 * completes a finished production timer or opens the details panel, and subclasses override the
 * completion and response steps.
 */
using System;
using System.Collections.Generic;
using static JsonSerializable;

using UnityEngine;
using AlvaTra;
using UI.HUD;
using Core.Utility.GameEvents;

using ServerData.Commerce;
using ServerData.Buildings;

public class WellnessCenter : Building, IWellnessCenter
{
    public struct WellnessPlan
    {
        public int Amount;
        public IList<ICommerceCost> Resources;
        public IList<ICommerceCost> Time;
        public IList<ICommerceCost> Premium;

        /// <summary>
        /// Resources must be computed before Premium, because Premium prices their conversion.
        /// </summary>
        public WellnessPlan(WellnessCenter wc, SurvivorBase troop)
        {
            Amount = wc.DeficientPoints(troop);
            Resources = wc.ResourceCosts(troop);
            Time = wc.TimeCost(troop);
            Premium = wc.ImmediateProductionCost(troop, Resources);
        }
    }

    public WellnessPointsType wellnessPointsType;
    public WellnessSlot slot;
    protected string completeMessage;

    public override void Serialize(IStreamSerializer s)
    {
        base.Serialize(s);

        s.SerializeEnum("wellness_symbol", ref wellnessPointsType);
        // The slot is read inline under "occupant", after the base building data.
        s.SerializeInline("occupant", ref slot);
    }

    public virtual void OpenUI()
    {
        WellnessDetailsPanel.View(this);
    }

    public int WellnessRate
    {
        get
        {
            // Points restored per hour, truncated to int.
            return (int)CurrentDescLevel().GetEffect("wellness_rate", 1);
        }
    }

    /// <summary>
    /// For example, a rate of 1800 gives 0.5 points per second.
    /// </summary>
    public float WellnessRatePerSecond
    {
        //units per second
        get { return WellnessRate / 3600f; }
    }

    public int ResourceReduction
    {
        get
        {
            return (int)CurrentDescLevel().GetEffect("wellness_init_costs_reduction", 0);
        }
    }

    public float ResourceMultiplier
    {
        get
        {
            // The reduction is a percentage clamped to 0–100, so 25 gives a multiplier of 0.75 and
            // anything above 100 gives 0.
            return Mathf.Clamp(100 - ResourceReduction, 0, 100) / 100f;
        }
    }

    public int TimeForWellness(int amount)
    {
        // Rounds up to whole seconds: 5 points at a rate of 7200 (2 per second) takes 3 seconds.
        return Mathf.CeilToInt(amount / WellnessRatePerSecond);
    }

    public WellnessPlan PlanFor(SurvivorBase troop)
    {
        return new WellnessPlan(this, troop);
    }

    private int DeficientPoints(SurvivorBase troop)
    {
        return troop.WellnessPointDeficiency(wellnessPointsType);
    }

    public IList<ICommerceCost> TimeCost(SurvivorBase troop)
    {
        int rawTime = TimeForWellness(DeficientPoints(troop));
        // Wraps the seconds as a single cost in the Time resource.
        return new ICommerceCost[]
        {
            GameData.Instance.GetResource(ResourceDescription.Type.Time).MakeCost(rawTime),
        };
    }

    private IList<ICommerceCost> BaseResourcesFor(SurvivorBase troop)
    {
        return GameData.Instance.wellnessConfig.CostsFor(wellnessPointsType, troop, DeficientPoints(troop));
    }

    /// <summary>
    /// Its Amount is scaled on the clone rather than on the input entry, and rounds up: 100 at a
    /// multiplier of 0.75 gives 75, and 101 gives 76.
    /// </summary>
    private IList<ICommerceCost> AdjustResourceCosts(IList<ICommerceCost> resourceCosts)
    {
        // Clone and then adjust:
        ICommerceCost[] adjustedCosts = new ICommerceCost[resourceCosts.Count];
        for (int i = 0; i < resourceCosts.Count; i++)
        {
            adjustedCosts[i] = resourceCosts[i].Clone();
            adjustedCosts[i].Amount = Mathf.CeilToInt(adjustedCosts[i].Amount * ResourceMultiplier);
        }
        return adjustedCosts;
    }

    public IList<ICommerceCost> ResourceCosts(SurvivorBase troop)
    {
        return AdjustResourceCosts(BaseResourcesFor(troop));
    }

    public IList<ICommerceCost> ImmediateProductionCost(SurvivorBase troop, IList<ICommerceCost> resourceCosts)
    {
        // Premium total is the speed-up cost for the full production time plus the premium
        // conversion of the adjusted resource costs, returned as one Ammo cost. For example, 400
        // seconds contributes 20 before conversion is added.
        int rawTime = TimeForWellness(DeficientPoints(troop));
        int resourceCost = TimerFormulae.premium_cost_for_speedup(rawTime);
        resourceCost += CommerceConversionUtility.CalculateTotalPremiumConversionCost(resourceCosts);

        return new ICommerceCost[]
        {
            GameData.Instance.GetResource(ResourceDescription.Type.Ammo).MakeCost(resourceCost),
        };
    }

    public virtual void Produce(ISurvivorBase subject, bool immediate, NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        // Sends the request directly; TrainingGrounds overrides this to complete a running timer
        // first.
        WellnessMessages.Produce(id, subject, immediate, success, error);
    }

    public void Eject(NetMsg.CallbackDelegate success, NetMsg.CallbackDelegate error)
    {
        WellnessMessages.Eject(id, success, error);
    }

    #region BuildingAction
    public override string ActionText()
    {
        // In the Produced state, the label switches to the completion text.
        BuildingState state = GetBuildingState();
        if (state == BuildingState.Produced)
        {
            return Desc().action_complete_text;
        }

        return Desc().action_text;
    }

    public override bool HasBuildingAction()
    {
        // Available only when the building is built and the slot is empty.
        return !IsConstructing() && !slot.IsOccupied;
    }
    public override UnityEngine.Events.UnityAction GetBuildingAction()
    {
        return TryCompleteWellness;
    }

    protected virtual void TryCompleteWellness()
    {
        Timer timer = GetProductionTimer();
        // A completable timer is claimed with the UI locked until OnTimerCompleteResponse or the
        // unlocking error handler runs; otherwise the details panel opens.
        if (timer != null && timer.IsCompletable)
        {
            UIMgr.Instance.IsUILocked = true;
            timer.Complete(OnTimerCompleteResponse, ErrorPanel.DoStandardErrorUnlockUI);
        }
        else
        {
            OpenUI();
        }
    }

    protected virtual void OnTimerCompleteResponse(NetMsg.Response r)
    {
        UIMgr.Instance.IsUILocked = false;
    }

    public override bool ShouldAutoCompleteBuildingAction()
    {
        // Auto-completes only with an occupant and a completable timer.
        return (slot.IsOccupied && HasTimer() && GetTimer().IsCompletable);
    }
    #endregion
    }
