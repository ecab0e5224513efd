/*
 * Class targets run upward from zero; group targets use negative values, and Survivor and Invalid
 * sit near 999.
 */
using UnityEngine;

public enum TalentTarget
{
    All = -100,
    Self = -101,

    Council = -1,

    Assault = 0,
    Guard = 1,
    Scavenger = 2,
    Sniper = 3,
    Survivor = 998,

    Invalid = 999,
}
