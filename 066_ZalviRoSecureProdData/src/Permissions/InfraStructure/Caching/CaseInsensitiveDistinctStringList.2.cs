/*
 * Holds strings with duplicates that differ only in case removed and the rest sorted, so that the
 * nested comparer can match two lists position by position ignoring case. The comparer's hash is
 * built from lower-cased entries combined by XOR, so it does not depend on order.
 * FlatPermissionUserGroups compares its groups through this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    internal class CaseInsensitiveDistinctStringList
    {
        private string[] _data;

        public string[] Data
        {
            get
            {
                // Reading before any assignment gives an empty array, and assigning null also
                // stores an empty array.
                if (_data == null)
                {
                    return new string[0];
                }
                else
                {
                    return _data;
                }
            }
            set
            {
                if (null == value)
                {
                    _data = new string[0];
                    return;
                }

                // Distinct keeps the first spelling it meets, then the default string ordering
                // sorts, e.g. {"b", "A", "a"} becomes ["A", "b"].
                _data = (from data in value.Select(data => data).Distinct(StringComparer.InvariantCultureIgnoreCase)
                         orderby data
                         select data).ToArray();
            }
        }

        internal class EqualityComparerImpl : IEqualityComparer<CaseInsensitiveDistinctStringList>
        {
            #region IEqualityComparer<CaseInsensitiveDistinctStringList> Members

            public bool Equals(CaseInsensitiveDistinctStringList x, CaseInsensitiveDistinctStringList y)
            {
                bool equals = false;

                // Two null arguments are not equal here, and neither are lists of different
                // length; otherwise entries are compared pairwise ignoring case.
                if (x != null && y != null && x.Data.Length == y.Data.Length)
                {
                    equals = true;
                    for (int i = 0; i < x.Data.Length; i++)
                    {
                        if (!string.Equals(x.Data[i], y.Data[i], StringComparison.InvariantCultureIgnoreCase))
                        {
                            equals = false;
                            break;
                        }
                    }
                }

                return equals;
            }

            public int GetHashCode(CaseInsensitiveDistinctStringList obj)
            {
                if (null == obj)
                {
                    return 0;
                }

                int hashCodeDataCombined = 0;

                for (int i = 0; i < obj.Data.Length; i++)
                {
                    string data = obj.Data[i];
                    if (data != null)
                    {
                        // Each entry is lower-cased before hashing so that case differences do not
                        // change its hash; XOR keeps the result independent of order, and null
                        // entries add nothing.
                        hashCodeDataCombined = hashCodeDataCombined ^ data.ToLower().GetHashCode();
                    }
                }

                return hashCodeDataCombined;

            }

            #endregion
        }

        /// <summary>
        /// One shared comparer instance, holding no state, serves all callers.
        /// </summary>
        private static IEqualityComparer<CaseInsensitiveDistinctStringList> _equalityComparer = new EqualityComparerImpl();
        public static IEqualityComparer<CaseInsensitiveDistinctStringList> EqualityComparer
        {
            get
            {
                return _equalityComparer;
            }
        }
    }
}
