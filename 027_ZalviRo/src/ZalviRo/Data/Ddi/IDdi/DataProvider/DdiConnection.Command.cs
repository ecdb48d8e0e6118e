/*
 * Command kinds, each a distinct high bit; DdiDb casts ExecDirect to CommandType.
 */
using System.Data.Common;


namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public enum DdiCommandType
    {
        Tables = 0x10000000,
        Columns = 0x20000000,
        ExecDirect = 0x40000000
    }
}
