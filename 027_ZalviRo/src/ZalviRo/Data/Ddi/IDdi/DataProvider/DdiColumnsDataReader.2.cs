/*
 * Reads column-listing results from the native handle: each zero-based ordinal is fetched by its
 * 1-based index, and the first column comes back raw while later columns map the Helper null
 * marker string to null.
 */
using ZalviRo.Data.Ddi.Common;
using ZalviRo.ggotools.Strings;
using D7DCCXLib;
using DDIXCOLLLib;
using System.Data;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiColumnsDataReader : DdiDataReader
    {
        internal DdiColumnsDataReader(D7DCCXLib.IDdi I) : base(I)
        {
        }

        internal DdiColumnsDataReader(D7DCCXLib.IDdi I, DdiConnection connection) : base(I, connection)
        {
        }

        internal DdiColumnsDataReader(D7DCCXLib.IDdi I, DdiConnection connection, CommandBehavior commandBehavior,
            bool hasRows = true) : base(I, connection, false, commandBehavior, hasRows)
        {
        }


        protected override object internalGetData(int i)
        {
            // Ordinal 0 requests native column 1, and so on.
            var val = I.GetData((short)(i + 1));

            if (i == 0) return val[0];
            return ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(val) ? null : val;

        }

    }
}
