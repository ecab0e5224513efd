/*
 * Talent value kinds; ModStat is an alias that shares Percent's value.
 */
using UnityEngine;

public enum TalentType
{
    Percent,
    ModStat = Percent
}
