/*
 * Thin wrappers that compare whole arrays or index ranges by delegating to
 * Collections.Helper.AreArraysPartsEqual; ArraysEqual passes the range 0 to a1.Length - 1, so a1
 * must not be null.
 */
using ZalviRo.dordelix.Collections;
using System;

namespace ZalviRo.dordelix.Arrays
{
    public static class Helper
    {
        public static bool ArraysPartsEqual(System.Array a1, System.Array a2, int startIndex, int endIndex)
        {
            return Collections.Helper.AreArraysPartsEqual(a1, a2, startIndex, endIndex);
        }

        public static bool ArraysEqual(System.Array a1, System.Array a2)
        {
            return ArraysPartsEqual(a1, a2, 0, a1.Length - 1);
        }
    }
}
