using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// This type mimics the rights of a permission. The rights allow an action on an object: either
    /// not using it at all (Zero), reading it (Read), writing it (Write, Execute) or deleting it (Delete).
    /// 
    /// Within a permission, the lines are matched up with this vector of rights, find a matching line and provide the rights
    /// it gets.
    /// </summary>
    [Flags]
    [GuidAttribute("EC317CA3-19B7-44D1-886C-D9B791F78B8F")]
    [ComVisible(true)]
    public enum Rights : uint {

        /// <summary>
        /// Values are single bits and can be combined, for example Read | Write = 6.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// The bit for the Execute rights.
        /// </summary>
        Execute = 1,

        /// <summary>
        /// The bit for the Write rights.
        /// </summary>
        Write = 2,

        /// <summary>
        /// The bit for the Read rights.
        /// </summary>
        Read = 4,

        /// <summary>
        /// The bit for the Delete rights.
        /// </summary>
        Delete = 8,

        /// <summary>
        /// The highest bit, 2^31.
        /// </summary>
        LastPossible = 0x80000000,

        /// <summary>
        /// Every bit is set, so this includes Read, Write, Execute, Delete and LastPossible.
        /// </summary>
        All = 0xffffffff
    }
}
