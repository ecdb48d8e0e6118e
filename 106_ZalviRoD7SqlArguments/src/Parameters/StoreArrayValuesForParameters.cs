/*
 * Collects value arrays per path and gives each new path one placeholder slot in a caller-owned
 * IValue list, so the arrays can later be written back at fixed positions among the other values.
 * AddValues adds the placeholder and records its index the first time a path is seen, then adds to
 * that path's values. GenerateSingleValueList, or the JSON text variant, replaces each placeholder
 * and must run after the last AddValues and before Dispose. Between those calls the slots are
 * found by index, so the caller must not remove or reorder list entries.
 */
using ZalviRo.D7Sql.Arguments.Values;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZalviRo.D7Sql.Arguments.Parameters
{
    class StoreArrayValuesForParameters : IDisposable
    {
        /// <summary>
        /// Pairs the index of a path's placeholder slot in lst with every value added for that path
        /// so far.
        /// </summary>
        private class IndexInListOfStringAndValues
        {
            public int IndexInListOfString { get; set; }
            public List<object> Values { get; set; }

            public IndexInListOfStringAndValues()
            {
                this.Values = new List<object>();
            }
        }

        private IList<IValue> lst;
        /// <summary>
        /// Keyed by the path after delimiter removal, so one path always maps to one slot however
        /// many AddValues calls name it.
        /// </summary>
        private Dictionary<string, IndexInListOfStringAndValues> mapPath2IndexInListOfString = new Dictionary<string, IndexInListOfStringAndValues>();

        public bool Allow_zalviroJsonTag { get; set; }

        /// <summary>
        /// Trace: "1" sits at index 0, path1's placeholder at 1, "3" to "5" at 2 to 4 and path2's
        /// placeholder at 5. The second path1 call adds 4.4 to slot 1 and adds no new slot, so slot
        /// 1 ends as [a, 123, now, 4.4] and slot 5 as [b, 222, 3.3].
        /// </summary>
        public static void SampleUsage()
        {
            List<IValue> values = new List<IValue>();
            string text;

            using (StoreArrayValuesForParameters store = new StoreArrayValuesForParameters(values))
            {
                values.Add(new SingleValue { Data = "1" });
                store.AddValues("path1", new object[] { "a", 123, DateTime.Now });
                values.Add(new SingleValue { Data = "3" });
                values.Add(new SingleValue { Data = "4" });
                values.Add(new SingleValue { Data = "5" });
                store.AddValues("path2", new object[] { "b", 222, 3.3 });
                store.AddValues("path1", new object[] { 4.4 });
                store.GenerateSingleValueList();
            }

            text = string.Empty;
            foreach (IValue value in values)
            {
                text = text + value.ToString() + Environment.NewLine;
            }
        }

        public StoreArrayValuesForParameters(IList<IValue> lst)
        {
            this.lst = lst;
            Allow_zalviroJsonTag = true;
        }

        public bool AddValues(string path, IList<object> values)
        {
            bool added = false;
            IndexInListOfStringAndValues indexInListOfStringAndValues;
            // Paths that reduce to the same text here share one slot and one value list.
            path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');

            if (mapPath2IndexInListOfString.ContainsKey(path))
                indexInListOfStringAndValues = mapPath2IndexInListOfString[path];
            else
            {
                // Only reserves the position; its Data is always replaced by one of the Generate
                // methods.
                lst.Add(new SingleValueList { Data = "TO update with a SingleValueList" });
                added = true;
                // The slot is the last element only because it was just appended; another writer
                // to lst between these two lines would make the index wrong.
                int indexInListOfString = lst.Count() - 1;

                indexInListOfStringAndValues = new IndexInListOfStringAndValues { IndexInListOfString = indexInListOfString, Values = new List<object>() };
                mapPath2IndexInListOfString[path] = indexInListOfStringAndValues;
            }

            // A null values list makes List.AddRange throw; an empty one still leaves a slot that
            // is later written as an empty list.
            indexInListOfStringAndValues.Values.AddRange(values);

            // True only when lst grew by one, so the caller can track how many positions were
            // added.
            return added;
        }

        /// <summary>
        /// Writes each slot as a bracketed, comma-separated text array. When Allow_zalviroJsonTag
        /// is set and ManageTag accepts an item, its (possibly changed) text is written as is;
        /// otherwise the item goes through GetValueAsJson.
        /// </summary>
        public void ___________GenerateJSONStrings()
        {
            foreach (var keyValue in mapPath2IndexInListOfString)
            {
                // Every path yields one bracketed string, so two items become "[x,y]", one item
                // "[x]" and no items "[]".
                StringBuilder sb = new StringBuilder("[");
                bool first = true;

                foreach (object item in keyValue.Value.Values)
                {
                    if (!first)
                        sb.Append(",");
                    first = false;

                    object value = item;
                    bool tagged = false;
                    // ManageTag can replace value through ref; the replaced value is the one that
                    // is written.
                    if (Allow_zalviroJsonTag && Helper.ManageTag(ref value))
                    {
                        sb.Append(value.ToString());
                        tagged = true;
                    }

                    if (!tagged)
                        sb.Append(Helper.GetValueAsJson(value));
                }

                sb.Append("]");
                // Writes over the placeholder at the recorded index, so values at other indexes
                // keep their places.
                lst[keyValue.Value.IndexInListOfString] = new SingleValue { Data = sb.ToString() };
            }
        }

        public void GenerateSingleValueList()
        {
            // Runs once per path that has been seen, so each placeholder is replaced exactly once
            // per call.
            foreach (var keyValue in mapPath2IndexInListOfString)
            {
                // A fresh list means later AddValues calls do not change the data already written
                // into the slot.
                List<object> lstForOneEntry = new List<object>();

                foreach (var value in keyValue.Value.Values)
                {
                    lstForOneEntry.Add(value);
                }

                lst[keyValue.Value.IndexInListOfString] = new SingleValueList { Data = lstForOneEntry };
            }
        }

        public void Dispose()
        {
            // Only drops the references; entries already written into the caller's list stay. Any
            // later AddValues call throws NullReferenceException, and a second Dispose is harmless
            // because of the null check.
            lst = null;

            if (mapPath2IndexInListOfString != null)
            {
                mapPath2IndexInListOfString.Clear();
                mapPath2IndexInListOfString = null;
            }
        }
    }
}
