/*
 * Compares two arrays element by element with IComparable.CompareTo, either over an inclusive
 * index range or as a whole after a length check.
 */
using System;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.dordelix.Collections
{
    public static class Helper
    {
        public static bool AreArraysPartsEqual(Array a1, Array a2, int startIndex, int endIndex)
        {
            if (endIndex >= a1.Length || endIndex >= a2.Length)
                return false;
            for (int i = startIndex; i <= endIndex; i++)
            {
                // Each element of a1 must implement IComparable, or the cast throws
                // InvalidCastException.
                if (((IComparable)a1.GetValue(i)).CompareTo(a2.GetValue(i)) != 0)
                    return false;
            }
            return true;
        }

        public static bool AreArraysEqual(Array a1, Array a2)
        {
            if (a1.Length != a2.Length)
                return false;
            // For two empty arrays endIndex is -1, so the range loop never runs and they compare
            // equal.
            return AreArraysPartsEqual(a1, a2, 0, a1.Length - 1);
        }

    }
}
