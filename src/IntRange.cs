/*
 * Inclusive integer range used to pick which level visuals apply; Max defaults to 100 for
 * serialized instances.
 */
using System;

/// <summary>
/// used for defining Int ranges
/// </summary>
[Serializable]
public class IntRange
{
    public int Min;
    public int Max = 100;

    public IntRange(int min, int max)
    {
        Min = min;
        Max = max;
    }

    public bool IsValid()
    {
        return Min < Max;
    }

    public bool IsWithinRange(int value)
    {
        return Min <= value && value <= Max;
    }
}
