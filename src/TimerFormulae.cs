/*
 * Premium cost to skip a timer is 5% of its seconds, rounded up, so 30 seconds costs 2.
 */
using AlvaTra;
using UnityEngine;

public static class TimerFormulae
{
    public static int premium_cost_for_speedup(int seconds)
    {
        return Mathf.CeilToInt(seconds * .05f);
    }
}
