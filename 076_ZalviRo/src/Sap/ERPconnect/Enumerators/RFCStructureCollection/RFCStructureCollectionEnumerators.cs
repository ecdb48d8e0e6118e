/*
 * Lets an ERPConnect RFCStructureCollection be enumerated through the shared enumerable base.
 * IEnumerableImpl wraps the collection, and IEnumeratorImpl supplies the two hooks the base
 * enumerator relies on: the item count and indexed access into the wrapped collection.
 */
using ERPConnect;
using System.Runtime.CompilerServices;

namespace ZalviRo.Sap.ERPconnect.Enumerators.RFCStructureCollection
{
    public class IEnumerableImpl : ZalviRo.Data.Enumerators.IEnumerableImpl
    <RFCStructure, ERPConnect.RFCStructureCollection, IEnumeratorImpl>
    {
        public IEnumerableImpl(ERPConnect.RFCStructureCollection coll)
            :
            base(coll)
        {
        }
    }


    public class IEnumeratorImpl : ZalviRo.Data.Enumerators.IEnumeratorImplBase
        <RFCStructure, ERPConnect.RFCStructureCollection>
    {
        protected override int getCount()
        {
            return this.Coll.Count;
        }

        protected override RFCStructure getCurrent(int index)
        {
            return this.Coll[index];
        }
    }
}
