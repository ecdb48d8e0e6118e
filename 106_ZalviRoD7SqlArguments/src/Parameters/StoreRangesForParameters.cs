/*
 * Reserves one placeholder slot per normalized path in a caller-owned IValue list and collects
 * OneValueRange items for that path. GenerateValueRangeList then swaps each placeholder for a
 * ValueRangeList holding that path's ranges. The flow matches the array store: add all ranges,
 * generate, then dispose, and entries in the shared list must keep their indexes throughout.
 */
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    /// <summary>
    /// Each path yields one slot, however many ranges are added to it.
    /// </summary>
    class StoreRangesForParameters : IDisposable
    {
        private class IndexInListOfStringAndOneValueRange
        {
            public int IndexInListOfString { get; set; }
            public List<OneValueRange> listOfValueRanges { get; set; }

            public IndexInListOfStringAndOneValueRange()
            {
                listOfValueRanges = new List<OneValueRange>();
            }
        }

        private IList<IValue> lst;
        private Dictionary<string, IndexInListOfStringAndOneValueRange> mapPath2IndexInListOfOneValueRange = new Dictionary<string, IndexInListOfStringAndOneValueRange>();

        public StoreRangesForParameters(IList<IValue> lst)
        {
            this.lst = lst;
        }

        public bool AddRange(string path, OneValueRange oneValueRange)
        {
            bool b = false;
            IndexInListOfStringAndOneValueRange indexInListOfStringAndOneValueRange;
            // Uses the one-argument overload, so path keys are normalized differently from those
            // of StoreArrayValuesForParameters.
            path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path);

            if (mapPath2IndexInListOfOneValueRange.ContainsKey(path))
                indexInListOfStringAndOneValueRange = mapPath2IndexInListOfOneValueRange[path];
            else
            {
                // Temporary entry that GenerateValueRangeList always overwrites with a
                // ValueRangeList.
                lst.Add(new SingleValueList { Data = "TO update with a ValueRangeList" });
                b = true;                      
                int indexInListOfString = lst.Count() - 1;

                indexInListOfStringAndOneValueRange = new IndexInListOfStringAndOneValueRange { IndexInListOfString = indexInListOfString, listOfValueRanges = new List<OneValueRange>() };
                mapPath2IndexInListOfOneValueRange[path] = indexInListOfStringAndOneValueRange;
            }

            indexInListOfStringAndOneValueRange.listOfValueRanges.Add(oneValueRange);

            // True only when this call appended a new slot to lst.
            return b;
        }

        public void GenerateValueRangeList()
        {
            // Copies each path's ranges into a new list so the slot is unaffected by later
            // AddRange calls.
            foreach (var keyValue in mapPath2IndexInListOfOneValueRange)
            {
                IList<OneValueRange> lstForOneEntry = new List<OneValueRange>();

                foreach (var value in keyValue.Value.listOfValueRanges)
                {
                    lstForOneEntry.Add(value);
                }

                lst[keyValue.Value.IndexInListOfString] = new ValueRangeList { Data = lstForOneEntry };
            }
        }

        public void Dispose()
        {
            // After this, AddRange throws NullReferenceException; Dispose may be called again
            // safely.
            lst = null;

            if (mapPath2IndexInListOfOneValueRange != null)
            {
                mapPath2IndexInListOfOneValueRange.Clear();
                mapPath2IndexInListOfOneValueRange = null;
            }
        }
    }
}
