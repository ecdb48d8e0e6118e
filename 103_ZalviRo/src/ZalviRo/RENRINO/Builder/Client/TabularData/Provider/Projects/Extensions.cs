/*
 * Turns a batched COM row source into a lazy sequence of per-row object arrays. Batches are read
 * with FirstRows and then NextRows until an empty batch comes back. The columns wrapper is
 * released when enumeration ends or the enumerator is disposed. Because AsEnumerable is an
 * iterator, nothing runs until the first MoveNext, including reading Columns.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Projects
{
    public static class Extensions
    {
        public static IEnumerable<object[]> AsEnumerable(this d7vnrtEXLib.IZalviRoData data)
        {
            d7vnrtEXLib.IZalviRoColumns columns = data.Columns;

            try
            {
                int columnCount = columns.Count;
                Array rows = data.FirstRows();

                while (rows.GetLength(0) > 0)
                {
                    foreach (Array arr in rows)
                    {
                        // Each row gets its own array, so callers can keep rows after the next
                        // batch is fetched; a row with more elements than the column count makes
                        // CopyTo throw.
                        object[] copy = new object[columnCount];
                        arr.CopyTo(copy, 0);
                        yield return copy;
                    }

                    rows = data.NextRows();
                }
            }
            finally
            {
                if (System.Runtime.InteropServices.Marshal.IsComObject(columns)) System.Runtime.InteropServices.Marshal.FinalReleaseComObject(columns);
            }
        }
    }
}
