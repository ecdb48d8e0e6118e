using System;

namespace ZalviRo.dordelix.Strings
{
    [Flags]
    public enum WipeBehavior
    {
        Zero = 0,
        /// <summary>
        /// Shares the value 0 with Zero, so this is the default behavior.
        /// </summary>
        IgnoreInterned = 0,
        ThrowIfInterned = 1,
        AllowInterned = 2,
        /// <summary>
        /// The characters may be overwritten with any character (Wipe writes NUL).
        /// </summary>
        SetAnyCharacter = 4,
    }

}
