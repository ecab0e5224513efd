/*
 * Drives a pair of buy buttons that start a timed action. Set stores the starter and the callback,
 * fills the resource costs for an amount of zero, and configures both buttons with cost objects.
 * OnAmountChange then rewrites the Amount of those same cost objects for the chosen amount.
 * Clicking the regular button calls the stored callback with false, and the instant button calls
 * it with true. Set must run before OnAmountChange, because OnAmountChange dereferences the
 * starter and both cost objects.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

using ServerData.Commerce;

public class TimedActionStartPrefab : MonoBehaviour
{
    public BuyButton actionBtn;
    public BuyButton actionNowBtn;

    public CostsDisplay costRoot;

    public IList< ICommerceCost > resourceCosts;

    ITimedActionStarter _starter;

    System.Action< bool > _action;

    ICommerceCost _actionNowCost;
    ICommerceCost _timeCost;
    
    private void Start()
    {
        actionBtn.SetOnClick( OnAction );
        actionNowBtn.SetOnClick( OnActionNow );
    }

    private void OnAction( )
    {
        if ( _action != null )
            _action( false );
    }

    private void OnActionNow( )
    {
        if ( _action != null )
            _action( true );
    }

    public void OnAmountChange( int amount )
    {
        _starter.ProductionCosts( ref resourceCosts, amount );
        int seconds = _starter.ProductionTime( amount );
        int premiumCost = TimerFormulae.premium_cost_for_speedup(seconds);

        // The instant price is the speedup price for the whole duration plus the premium
        // conversion of every resource cost, so paying instantly also covers the resources.
        premiumCost += CommerceConversionUtility.CalculateTotalPremiumConversionCost(resourceCosts);

        _timeCost.Amount = seconds;
        _actionNowCost.Amount = premiumCost;
    }

    public void Set( ITimedActionStarter starter, System.Action< bool > action, string actionStr = "Produce")
    {
        _starter = starter;
        _action = action;

        _starter.ProductionCosts( ref resourceCosts, 0 );
        costRoot.Set( resourceCosts, true );

        ResourceDescription timeResource = GameData.Instance.GetResource( ResourceDescription.Type.Time );
        _timeCost = timeResource.MakeCost( 0 );
        actionBtn.Configure().Action(actionStr).Costs(_timeCost).AssociatedCosts(resourceCosts).Go();

        _actionNowCost = AlvaTra.Timer.MakeSpeedupCost( 0 );
        actionNowBtn.Configure().Action("Instant").Costs(_actionNowCost).Go();
    }
}
