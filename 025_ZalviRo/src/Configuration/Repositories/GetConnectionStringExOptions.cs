using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Configuration.Repositories
{
    /// <summary>
    /// Options for the GetConnectionString() Ex variants
    /// </summary>
    [ComVisible(true)]
    [Guid("EDE098A4-DA6F-4D6A-9565-01F7180F1928")]
    [Flags]
    public enum GetConnectionStringExOptions : ulong
    {
        /// <summary>
        /// A flag set stored as ulong, where Zero means no options. Example: 0x1 | 0x2 = 0x3 sets
        /// both flags.
        /// </summary>
        Zero = 0x0,
        /// <summary>
        /// The member is named IgnoreDatase. Renaming it breaks callers that refer to it by name.
        /// </summary>
        IgnoreDatase = 0x1,
        EnableScriptGetConnectInfo = 0x2,
    };
} // namespace ZalviRo.Configuration.Repositories
