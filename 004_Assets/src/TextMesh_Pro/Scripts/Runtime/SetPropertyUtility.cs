/*
 * Each setter compares the current and new values and assigns only when they differ. It returns
 * true only when it assigned, so callers can react to real changes only.
 */
using System;
using UnityEngine;


namespace TMPro
{
    /// <summary>
    /// Helpers that assign a new value only when it differs from the current one.
    /// </summary>
    internal static class SetPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Compares each channel with exact float equality, so even a tiny difference in one
            // channel counts as a change.
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetEquatableStruct<T>(ref T currentValue, T newValue) where T : IEquatable<T>
        {
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            // Equals takes an object here, so newValue is boxed; SetEquatableStruct avoids that
            // for IEquatable types.
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Two nulls count as equal. A null current value with a non-null new value always
            // assigns, and otherwise the current value's Equals decides.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
