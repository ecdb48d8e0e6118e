/*
 * Index-based enumerator in which derived classes supply the item count and item lookup for Coll,
 * which must be set before use.
 */
#region

using System.Collections;
using System.Collections.Generic;

#endregion

namespace ZalviRo.Data.Enumerators
{
    public abstract class IEnumeratorImplBase<T, TCollection> : IEnumerator<T>
    {
        private int currentIndex;

        public TCollection Coll { get; set; }

        public IEnumeratorImplBase()
        {
            currentIndex = -1;
        }

        protected abstract int getCount();

        public T Current
        {
            get { return getCurrent(currentIndex); }
        }

        protected abstract T getCurrent(int index);

        public void Dispose()
        {
        }

        object IEnumerator.Current
        {
            get { return getCurrent(currentIndex); }
        }

        public bool MoveNext()
        {
            // The count is read on every call. With 3 items the index moves from -1 to 0, 1 and 2,
            // and the fourth call returns false, leaving the index at 2.
            if ((currentIndex) >= getCount() - 1)
            {
                return false;
            }
            else
                currentIndex++;
            return true;
        }

        public void Reset()
        {
            currentIndex = -1;
        }
    }
}
