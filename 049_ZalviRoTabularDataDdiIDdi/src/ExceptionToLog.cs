/*
 * Combinable bit flags; for example, FirstData | Connect gives 9, and Zero has no bits set.
 */
using System;

namespace ZalviRo.TabularData.Ddi.IDdi
{

    [Flags]
    public enum ExceptionToLog : UInt64
    {
        Zero = 0,
        FirstData = 1,
        NextData = 2,
        GetData = 4,
        Connect = 8
    }


}
