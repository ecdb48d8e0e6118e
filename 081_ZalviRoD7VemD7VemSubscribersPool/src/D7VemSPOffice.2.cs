using System;
using D7VEMLib;
using ZalviRo.D7Vem.D7VemSubscribersPool.Pool;
using ZalviRo.D7Vem.D7VemSubscribersPool.VirtualPool;
using ZalviRo.ggotools.InteropServices;
using System.Runtime.InteropServices;
using ZalviRo.Core.Cpp.Loggers;
using ZalviRo.Configuration.Common;
using ZalviRo.ggotools.Misc;
using System.Runtime.CompilerServices;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    /// <summary>
    /// Subscriber errors use the 1000s and export errors the 2000s.
    /// </summary>
    public enum IVEMOfficeImplExceptionEnum
    { 
        Zero = 0,
        Generic = 1,
        SubscriberIdNotFound = 1001,
        PoolIsNowDisposed = 1002,
        ExportIdNotFound = 2001,
        ExportIdIsNull = 2002,
    }

    /// <summary>
    /// The Guid and member order define the COM interface that clients bind to. Changing either
    /// breaks existing callers.
    /// </summary>
    [ComVisible(true), Guid("FFAF5B2B-C15E-4F04-BF77-0DCD797BF22F")]
    public interface Id7vemSPOffice
    {
        uint GetThreadId();

        int GetAvailableSubscribersCount();
        int GetKnownSubscribersCount();
        int GetActiveSubscribersCount();

        void ModifyFlags(int remove, int add, object extra);

        void GC_Collect(int flags, object extra);
    }

    /// <summary>
    /// Set options for default constructor (make sure we use integer, and Interop create an integer)
    /// </summary>
    [ComVisible(true), Guid("C2411D1C-4B93-4D22-A3AD-B4FF4C2283DA")]
    [Flags]
    public enum Id7vemSPOfficeSetFlagsEnum
    {
        Zero = 0x00,
        Default = 0x00,
        /// <summary>
        /// Bit flags that combine with OR; for example, 0x01 | 0x02 is 0x03.
        /// </summary>
        UseD7VEMInProcess = 0x01,
        DisableAutomaticGCCollect = 0x02,
    }

    /// <summary>
    /// Options for GC_Collect (make sure we use integer, and Interop create an integer)
    /// </summary>
    [ComVisible(true), Guid("4A0E4D29-B0A9-4673-B7BA-B83FE53C1530")]
    [Flags]
    public enum Id7vemSPOfficeGC_CollectFlags
    {
        Zero = 0x00,
        Default = 0x00,
        /// <summary>
        /// Default and Zero are both 0 and mean no options.
        /// </summary>
        WaitForPendingFinalizers = 0x01,
    }
}
