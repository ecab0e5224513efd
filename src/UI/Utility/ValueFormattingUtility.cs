/*
 * Shortens integer counts for display, with item and resource values sharing one formatter.
 */
using UnityEngine;

using TMPro;

namespace UI.Utility
{
    public static class ValueFormattingUtility
    {
        public static string ItemValueToString(int value)
        {
            return ValueTotring(value);
        }

        public static string ResourceValueToString(int value)
        {
            return ValueTotring(value);
        }

        private static string ValueTotring(int value)
        {
            // The thresholds are strict and one decimal is kept, so 1000 prints as 1000, 1500 as
            // 1.5k and 2500000 as 2.5m.
            if (value > 1000000)
            {
                return string.Format("{0:0.0}m", ((float)value / 1000000));
            }
            else if (value > 1000)
            {
                return string.Format("{0:0.0}k", ((float)value / 1000));
            }
            else
            {
                return value.ToString();
            }
        }
    }
}
