/*
 * Reads a column-listing result from a D7DCCXLib.IDdi object, passing the connection, command
 * behavior and row flag on to DdiDataReader. It changes only how one cell is fetched: the first
 * column comes back as a char, DDI null strings come back as null, and every other value comes
 * back as text.
 */
using System;
using System.Data;

using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiColumnsDataReader : DdiDataReader
    {
        internal DdiColumnsDataReader(D7DCCXLib.IDdi I)
            : base(I)
        {
        }

        internal DdiColumnsDataReader(D7DCCXLib.IDdi I, DdiConnection connection)
            : base(I, connection)
        {
        }

        internal DdiColumnsDataReader(D7DCCXLib.IDdi I, DdiConnection connection, CommandBehavior commandBehavior, bool hasRows = true)
            : base(I: I,
                connection: connection,
                commandBehavior: commandBehavior,
                treatDateTimeAsVarChar: false,
                hasRows: hasRows)
        {
        }

        /// <summary>
        /// Ordinal i is 0-based here while IDdi.GetData is 1-based, so column 0 is read at index 1.
        /// A null cell yields null, not DBNull.Value.
        /// </summary>
        protected override object internalGetData(int i)
        {
            string s = System.Convert.ToString(I.GetData((short)(i + 1)));

            // column 0 is always a single character "(EOM marker)"
            if (i == 0)
            {
                return s[0];    
            }
            // retrieved data will be empty if NULL
            else if (Ddi.Common.Helper.IsDdiNullString(s))
                return null;

            return s;
        }      
    }
}
