/*
 * Wraps a collection as IEnumerable<T> by creating a fresh TIEnumerator on every GetEnumerator
 * call and handing it the collection, so separate enumerations keep separate positions.
 * CreateDataReader exposes the same sequence as an IDataReader through the AsDataReader extension
 * with default options.
 */
#region

using System.Collections.Generic;
using System.Collections;

using System.Data;
using ZalviRo.Data.Microsoft.EntityDataReader;

#endregion

namespace ZalviRo.Data.Enumerators
{
    public class IEnumerableImpl<T, TCollection, TIEnumerator> : IEnumerable<T> where TIEnumerator : IEnumeratorImplBase<T, TCollection>, new()
    {
        private TCollection coll;

        public IEnumerableImpl(TCollection coll)
        {
            this.coll = coll;
        }

        private IEnumerator<T> internalGetEnumerator()
        {
            TIEnumerator internalEnumerator = new TIEnumerator();
            internalEnumerator.Coll = coll;
            return internalEnumerator;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return internalGetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return internalGetEnumerator();
        }

        #region Helper for datatables

        public IDataReader CreateDataReader()
        {
            return this.AsDataReader();
        }
        #endregion
    }
}
