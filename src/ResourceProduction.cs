/*
 * Models a building that builds up a resource over time from a stored basis timestamp, capped by
 * its level's capacity, and lets the player claim it from the server. The amount is never stored:
 * each request recomputes it from generation_basis, the level's hourly production_rate and its
 * capacity. The building action sends a claim for this building's id. On success it raises an
 * event that spawns a collect effect for the returned reward. Serialize resolves the resource
 * description when the type is read, then fires ResourceGenerationChanged.
 */
using System;
using static JsonSerializable;
using AlvaTra;
using UI.HUD;
using Core.Utility.GameEvents;

public class ResourceProduction : Building
{
    public static int INDICATOR_AMOUNT = 2;

    public Timestamp generationBasis;
    public ResourceDescription myResource;
    public ResourceDescription.Type resourceType = ResourceDescription.Type.Invalid;

    public event Action ResourceGenerationChanged;

    public override void Serialize(IStreamSerializer s)
    {
        s.SerializeTimestamp("generation_basis", ref generationBasis);
        // The description is looked up only when SerializeEnum returns true and game data
        // resources are loaded; otherwise GetResource resolves it later.
        if (s.SerializeEnum("resource_type", ref resourceType))
        {
            if(GameData.Instance.resources != null)
            {
                myResource = GameData.Instance.GetResource(resourceType);
            }
        }

        base.Serialize(s);

        DispatchEvent(ResourceGenerationChanged);
    }

    /// <summary>
    /// Caches the first successful lookup. While resources are not loaded it returns null and tries
    /// again on the next call.
    /// </summary>
    public ResourceDescription GetResource()
    {
        if(myResource != null)
        {
            return myResource;
        }

        if (GameData.Instance.resources != null)
        {
            myResource = GameData.Instance.GetResource(resourceType);
        }

        return myResource;
    }
    public int CurrentAmount()
    {
        return AmountCalc(generationBasis);
    }

    public float ProductionRate
    {
        get
        {
            return CurrentDescLevel().GetEffect("production_rate", 1);
        }
    }

    public int Capacity
    {
        get
        {
            int effect = Convert.ToInt32(CurrentDescLevel().GetEffect("capacity", 1));
            return effect;
        }
    }

    public bool IsMaxedOut() {
        // AmountCalc caps its result at Capacity, so equality means storage is full.
        return CurrentAmount () == Capacity;
    }

    public int AmountCalc(Timestamp basisTime)
    {
        // RawSecondsFromNow is negated to get the seconds elapsed since the basis. The rate is per
        // hour, so a rate of 360 over 600 seconds gives floor(600 * 0.1) = 60 units, lowered to
        // Capacity if that is smaller.
        float elapsed = -basisTime.RawSecondsFromNow;
        int maxAccumulated = UnityEngine.Mathf.FloorToInt(elapsed * (ProductionRate / 3600));
        int amountAvailable = UnityEngine.Mathf.Min(Capacity, maxAccumulated);
        return amountAvailable;
    }

    public override bool IsPlotRevertable()
    {
        return true;
    }

    private void DispatchEvent(Action action)
    {
        if (action != null)
            action();
    }

    #region BuildingAction
    public override UnityEngine.Events.UnityAction GetBuildingAction()
    {
        return TryClaimResources;
    }

    private void TryClaimResources()
    {
        int claimAmount = CurrentAmount();

        // With nothing accumulated, no claim request is sent.
        if (claimAmount <= 0)
        {
            return;
        }

        // Claims by building id; failures go to the standard error handler that unlocks the UI.
        ResourceProductionMessages.Claim(
            id,
            OnClaimSuccess,
            ErrorPanel.DoStandardErrorUnlockUI
        );
    }

    private void OnClaimSuccess(NetMsg.Response rawResponse)
    {
        ResourceProductionMessages.EphemeralWrapper response = new ResourceProductionMessages.EphemeralWrapper();

        rawResponse.DeserializeInto(response);

        if (response == null)
        {
            return;
        }

        ResourceProductionMessages.ProductionClaim claim = response.productionClaim;
        // Only a claim that carries a resource produces the collect effect.
        if (claim != null && claim.resource != null)
        {
            ServerData.Reward wardaneReward = new ServerData.Reward(claim);
            SpawnCollectEffectAtLocationEvent e = new SpawnCollectEffectAtLocationEvent(new ServerData.Reward[] { wardaneReward }, CollectSpawnLocation.RESOURCE_PRODUCTION);
            GameEventManager.Raise<SpawnCollectEffectAtLocationEvent>(e);
        }
    }
    public override bool HasBuildingAction()
    {
        return true;
    }

    public override bool ShouldAutoCompleteBuildingAction()
    {
        // Auto-completes when no timer is running and at least 1% of capacity has built up; with a
        // capacity of 500, that is 5 units.
        return (!HasTimer() && GetPercentageOfCapacity() >= 0.01f);
    }

    /// <summary>
    /// Filled fraction of capacity, from 0 up to 1, since the amount never exceeds Capacity.
    /// </summary>
    protected float GetPercentageOfCapacity()
    {
            return (float)this.CurrentAmount() / (float)this.Capacity;
    }
    #endregion
}
