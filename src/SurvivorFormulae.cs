/*
 * Exposes a fixed maximum survivor rarity of 6 as a read-only static property.
 */
using UnityEngine;
using static JsonSerializable;

public static class SurvivorFormulae
{
    public static int survivor_max_rarity
    {
        get { return 6; }
    }
}
