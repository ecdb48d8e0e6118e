using System;

namespace ZalviRo.Core.Strings
{
    [Flags]
    public enum WipeBehavior
    {
        Zero = 0,
        /// <summary>
        /// IgnoreInterned equals Zero, so HasFlag(IgnoreInterned) is always true and it is the
        /// default.
        /// </summary>
        IgnoreInterned = 0,
        ThrowIfInterned = 1,
        /// <summary>
        /// ThrowIfInterned and AllowInterned combine as separate bits; both together make 3.
        /// </summary>
        AllowInterned = 2,
        /// <summary>
        /// Wipes the characters in place (what Wipe does); interned strings are skipped as with Zero.
        /// </summary>
        Deep = 4
    }
}
