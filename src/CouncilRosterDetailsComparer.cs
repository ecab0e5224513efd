using System.Collections.Generic;

/// <summary>
/// Comparer that will sort Locked/Unlocked Council Members
/// </summary>
public class CouncilRosterDetailsComparer : IComparer<ICouncil>
{
    /// <summary>
    /// Determines which of the two parameters is a "smaller" value used for sorting.
    /// </summary>
    /// <param name="x"></param>
    /// <param name="y"></param>
    /// <returns></returns>
    public int Compare(ICouncil x, ICouncil y)
    {
        // owned first
        if ((x.Owned() && !y.Owned() && !y.CanLevelUpOrClaim()) || 
            (y.Owned() && !x.Owned() && !x.CanLevelUpOrClaim()))
        {
            // Only reached when one side is owned and the other cannot be claimed; the owned one
            // sorts first.
            return y.Owned().CompareTo(x.Owned());
        }
        // unlockable next
        if (y.CanLevelUpOrClaim() != x.CanLevelUpOrClaim())
        {
            // Claimable members sort before non-claimable ones; an owned member and a claimable
            // unowned one fall here by claimability.
            return y.CanLevelUpOrClaim().CompareTo(x.CanLevelUpOrClaim());
        }

        // Ties fall back to name order, which uses culture-sensitive string comparison.
        return x.Name().CompareTo(y.Name());
    }
}
