using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    /// <summary>
    /// The case insensitive distinct string list provides a filtered
    /// sorted list of strings in memory, which is intended as a cache.
    /// </summary>
    internal class CaseInsensitiveDistinctStringList
    {
        /// <summary>
        /// Storage for the strings in this list.
        /// </summary>
        private string[] _data;

        /// <summary>
        /// Compares two lists. If both lists are not null, have
        /// the same length, and every element is equal, the two lists are equivalent.
        /// </summary>
        public static IEqualityComparer<CaseInsensitiveDistinctStringList> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }

        /// <summary>
        /// Compares two lists when they are not nulls. See EqualityComparer member property.
        /// </summary>
        internal class EqualityComparerImpl : IEqualityComparer<CaseInsensitiveDistinctStringList>
        {
            public bool Equals(CaseInsensitiveDistinctStringList x, CaseInsensitiveDistinctStringList y)
            {
                // Two nulls are not equal. Elements are compared position by position, so equality
                // relies on the Data setter having already sorted and de-duplicated both arrays.
                bool match = false;
                if (x != null && y != null)
                {
                    if (x.Data.Length == y.Data.Length)
                    {
                        match = true;
                        for (var i = 0; i < x.Data.Length; i++)
                        {
                            if (!string.Equals(x.Data[i], y.Data[i], StringComparison.InvariantCultureIgnoreCase))
                            {
                                match = false;
                                break;
                            }
                        }
                    }
                }
                return match;
            }

            public int GetHashCode(CaseInsensitiveDistinctStringList obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                var h = 0;
                for (var i = 0; i < obj.Data.Length; i++)
                {
                    var q = obj.Data[i];
                    if (q != null)
                    {
                        // XOR makes the hash ignore order, and lower-casing makes case variants
                        // hash alike. Null elements are skipped. An empty list hashes to 0, the
                        // same as a null list.
                        h ^= q.ToLower().GetHashCode();
                    }
                }
                return h;
            }


        }
        // equality data
        private static IEqualityComparer<CaseInsensitiveDistinctStringList> _equalityComparer = new EqualityComparerImpl();

        /// <summary>
        /// Returns the data stored in this type, distinct and sorted.
        /// </summary>
        public string[] Data
        {
            get
            {
                if (_data == null)
                {
                    // A fresh empty array is returned on each read while nothing has been stored.
                    return new string[0];
                }
                return _data;
            }
            set
            {
                if (value == null)
                {
                    // Null is stored as an empty array, so Data never returns null.
                    _data = new string[0];
                }
                else
                {
                    var f = from data in value
                            select data;

                    // Distinct keeps the first of any case variants. For example,
                    // {"Ops","OPS","dev"} becomes {"dev","Ops"} after ordering.
                    var g = f.Distinct(StringComparer.InvariantCultureIgnoreCase);
                    var z = from x in g
                            orderby x
                            select x;
                    // The query is materialized once, so reads do not re-run it. The caller's
                    // array is not kept.
                    _data = z.ToArray();
                }
            }
        }
    }

}
