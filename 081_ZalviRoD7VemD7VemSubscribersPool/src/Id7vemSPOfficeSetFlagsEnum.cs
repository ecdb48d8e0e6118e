using System;
using System.Runtime.InteropServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    /// <summary>
    /// Setup flags.
    /// </summary>
    [ComVisible(true)]
    [Guid("C2411D1C-4B93-4d22-A3AD-B4FF4C2283DA")] // GUID_Id7vemSPOfficeSetFlagsEnum
    [Flags]
    public enum Id7vemSPOfficeSetFlagsEnum : int
    {
        /// <summary>
        /// Zero value.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// Default.
        /// </summary>
        Default = Zero,

        /// <summary>
        /// uses d7VEM in process.
        /// </summary>
        UseD7VEMInProcess = 0x1,

        /// <summary>
        /// disable automatic garbage collector executions.
        /// </summary>
        DisableAutomaticGCCollect = 0x2,
    }
}
