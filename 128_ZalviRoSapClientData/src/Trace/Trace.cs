/*
 * Defines two 64-bit flag sets that pick what is traced: the main areas, and the operations within
 * cubes.
 */
using System;

namespace ZalviRo.Sap.Client.Data.Trace
{
    //****************************************************************************************************************
    // ***************************************************************************************************************
    // ***************************************************************************************************************
    #region Public Enum

    /// <summary>
    /// Selects the cube operations to trace
    /// </summary>
    [Flags]
    public enum TraceCubeSubLevelEnum : UInt64
    {
        /// <summary>
        /// All is 0xFFFFFFFF, the low 32 bits only, so it sets CubeExecute 0x2 and also 0x1, which
        /// has no name in this enum.
        /// </summary>
        Zero = 0x0000000000000000
           , All = 0x00000000FFFFFFFF
           , CubeExecute = 0x0000000000000002
    }
    #endregion Public Enum

    #region Public Enum

    /// <summary>
    /// Selects the main areas to trace
    /// </summary>
    [Flags]
    public enum TraceMainLevelEnum : UInt64
    {
        /// <summary>
        /// Here All likewise covers the low 32 bits, Cubes included.
        /// </summary>
        Zero = 0x0000000000000000
           , All = 0x00000000FFFFFFFF
           , Cubes = 0x0000000000000001
    }
    #endregion Public Enum
}
