/*
 * Bit-flag helpers for enums that convert values through int. Enum values outside the int range
 * make Convert.ChangeType throw.
 */
using System;
using UnityEngine;

public static class EventsExtensions
{
    /// <summary>
    /// True when every bit of state is set in statesGroup: 0b0110 contains 0b0100 but not 0b0101. A
    /// state of 0 is always contained, and a non-enum T gives false.
    /// </summary>
    public static bool Contains<T>(this T statesGroup, T state) where T : struct, IConvertible
    {
        if (typeof(T).IsEnum)
        {
            var statesGroupValue = (int)System.Convert.ChangeType(statesGroup, typeof(int));
            var stateValue = (int)System.Convert.ChangeType(state, typeof(int));
            return (statesGroupValue & stateValue) == stateValue;
        }

        return false;
    }

    public static string ToBinaryString<T>(this T state)
    {
        if (typeof(T).IsEnum)
        {
            var stateValue = (int)Convert.ChangeType(state, typeof(int));
            // Always 32 characters long, since negative values already give all 32
            // two's-complement bits.
            return Convert.ToString(stateValue, 2).PadLeft(32, '0');
        }

        return string.Empty;
    }
}
