/*
 * Zeroes every element of a byte array in place and leaves a null array untouched.
 */
using ZalviRo.Core.Threading;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Google
{
    static class Extensions
    {
        internal static void Clear(this byte[] bytes)
        {
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = 0;
                }
            }
        }
    }
}
