using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    /// <summary>
    /// Garbage collector collect flags.
    /// </summary>
    [ComVisible(true)]
    [Guid("4A0E4D29-B0A9-4673-B7BA-B83FE53C1530")] // GUID_Id7vemSPOfficeGC_CollectFlags
    [Flags]
    public enum Id7vemSPOfficeGC_CollectFlags : int
    {
        /// <summary>
        /// Zero value.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// Default flags.
        /// </summary>
        Default = Zero,

        /// <summary>
        /// Wait for pending finalizers.
        /// </summary>
        WaitForPendingFinalizers = 1,
    }
}
