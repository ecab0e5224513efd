using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that prioritizes how the list is organized and sorted when the player views their roster.
/// </summary>
public class CouncilStoryComparer : IComparer<ICouncil> {

    /// <summary>
    /// Owned members sort before locked ones. Within each group, members are ordered by name with
    /// string.CompareTo, which is culture-sensitive. Two members with the same name and ownership
    /// compare as 0.
    /// </summary>
    public int Compare(ICouncil x, ICouncil y)
    {
        if (x.Owned() && !y.Owned())
        {                   //Prioritize owned council
            return -1;
        }

        if (!x.Owned() && y.Owned())
        {               //The Council being set is locked and needs to go to the bottom of the list
            return 1;
        }

        return x.Name().CompareTo(y.Name());
    }
}
