/*
 * Exposes a fixed maximum council rarity of 6 as a read-only static property.
 */
using UnityEngine;
using static JsonSerializable;

public static class CouncilFormulae
{
    public static int council_max_rarity
    {
        get { return 6; }
    }
}
