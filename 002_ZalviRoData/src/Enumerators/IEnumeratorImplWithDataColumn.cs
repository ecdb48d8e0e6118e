/*
 * Supplies the count and indexed access over a DataColumnCollection, so the base enumerator walks
 * the columns in collection order.
 */
#region

using System.Data;

#endregion

namespace ZalviRo.Data.Enumerators
{
    public class IEnumeratorImplWithDataColumn : IEnumeratorImplBase<DataColumn, DataColumnCollection>
    {
        protected override int getCount()
        {
            return Coll.Count;
        }

        protected override DataColumn getCurrent(int index)
        {
            return Coll[index];
        }
    }
}
