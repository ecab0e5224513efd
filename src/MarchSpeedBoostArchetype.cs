/*
 * Describes a march speed boost item by boost type and amount. Apply turns the remaining march
 * time into the number of seconds to cut, and StandardCompare orders two such archetypes.
 */
using System;


public class MarchSpeedBoostArchetype : ConsumableBaseArchetype
{
    // Public
    public enum BoostType			// enum
    {
        Percent,
    }

    public BoostType boostType;				// enum
	public int boostAmount;

    // Public
    public MarchSpeedBoostArchetype() : base()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
         base.Serialize (s);
        s.SerializeEnum( "boost_type", ref boostType );
        s.Serialize ("boost_amount", ref boostAmount);
    }
    # endregion JsonSerializable.ISerializable implementation

    public int Apply (float secondsRemaining)
    {
        int reducedTime = 0;

        switch(boostType) {
            case BoostType.Percent:
                // Percent example: 20 percent of 125.5 seconds is 25.1, floored to 25. Any other
                // type leaves 0.
                reducedTime = UnityEngine.Mathf.FloorToInt(secondsRemaining * (boostAmount / 100f));
                break;
        }

        return reducedTime;
    }

    # region ItemComparer implementation
    public static int StandardCompare (ItemArchetype lArchetype, ItemArchetype rArchetype)
    {
        var l = (MarchSpeedBoostArchetype)lArchetype;
        var r = (MarchSpeedBoostArchetype)rArchetype;

        // Boost type decides the order first. Only equal Percent types go on to compare
        // boostAmount, smaller first. Both arguments must be MarchSpeedBoostArchetype, or the
        // casts throw.
        int result = l.boostType.CompareTo (r.boostType);

        if (result != 0)
        {
            return result;
        }

        switch(l.boostType) {
            case BoostType.Percent:
                result = l.boostAmount.CompareTo (r.boostAmount);
                break;
        }

        return result;
    }
    # endregion
}
