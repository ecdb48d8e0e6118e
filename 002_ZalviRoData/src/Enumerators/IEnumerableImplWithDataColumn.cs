/*
 * Enumerable view over a DataColumnCollection, typed as DataColumn and backed by
 * IEnumeratorImplWithDataColumn.
 */
#region

using System.Data;

#endregion

namespace ZalviRo.Data.Enumerators
{
    public class IEnumerableImplWithDataColumn : IEnumerableImpl<DataColumn, DataColumnCollection, IEnumeratorImplWithDataColumn>
    {
        public IEnumerableImplWithDataColumn(DataColumnCollection coll)
            : base(coll)
        {
        }
    }
}
