/*
 * Flags for Wipe; Zero and IgnoreInterned are both 0, so interned strings are skipped silently.
 */
using System;

namespace ZalviRo.dordelix.Strings
{
    [Flags]
    public enum WipeBehavior
    {
        Zero = 0
              ,
        IgnoreInterned = 0
              ,
        ThrowIfInterned = 0x00000001
              ,
        AllowInterned = 0x00000002
    }
}
