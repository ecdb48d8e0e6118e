using System;

namespace ZalviRo.TabularData.Ddi.IDdi
{

    /// <summary>
    /// Values are separate bits, so several categories combine with OR, e.g. FirstData | GetData =
    /// 5.
    /// </summary>
    [Flags]
    public enum ExceptionToLog : UInt64
    {
        /// <summary>
        /// Zero means no exception category is logged.
        /// </summary>
        Zero = (UInt64)0,
        FirstData = (UInt64)1,
        NextData = (UInt64)2,
        GetData = (UInt64)4,
        Connect = (UInt64)8
    }


}
