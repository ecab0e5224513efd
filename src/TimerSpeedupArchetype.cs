/*
 * Timer speedup archetype: a number of seconds to take off a timer plus an optional filter string,
 * both read after the base fields. StandardCompare orders speedups by filter first, then by
 * seconds.
 */
using System;


public class TimerSpeedupArchetype : ConsumableBaseArchetype
{
	public int seconds;
	public string filter;

    // Public
    public TimerSpeedupArchetype() : base()
    {
    }

    # region JsonSerializable.ISerializable implementation
    public override void Serialize (JsonSerializable.IStreamSerializer s)
    {
         base.Serialize (s);
        s.Serialize ("seconds", ref seconds);
        s.Serialize ("filter", ref filter);
    }
    # endregion JsonSerializable.ISerializable implementation

    // Unfiltered := speedup item has no intrinsic filter such as avatar filter
    public bool Unfiltered { get {
            // A filter absent from the data stays null and counts as unfiltered.
            return filter == null;
        }
    }

    # region ItemComparer implementation
    public static int StandardCompare (ItemArchetype lArchetype, ItemArchetype rArchetype)
    {
            var l = (TimerSpeedupArchetype)lArchetype;
            var r = (TimerSpeedupArchetype)rArchetype;

        // string.Compare places a null filter before any text, so unfiltered items sort first.
        // Equal filters fall back to fewer seconds first.
        int result = string.Compare(l.filter, r.filter);
        if (result != 0)
        {
            return result;
        }

        return l.seconds.CompareTo(r.seconds);
    }
    # endregion ItemComparer implementation
}
