/*
 * Wraps a row source and yields its rows sorted by a Dynamic LINQ order-by string. Each row array
 * is turned into a typed object by the ITypeInformation, the objects are sorted with
 * DynamicQueryable.OrderBy, and each sorted object hands its row back through IGetSetData. Rows
 * are produced lazily, so sorting starts when enumeration starts; disposing releases the wrapped
 * source.
 */
using System.Collections.Generic;
using System.Linq;

using ZalviRo.Linq.Dynamic;
using System.Linq.Dynamic;

using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

using ZalviRo.MS.OData;
using ZalviRo.MS.OData.Common;
using ZalviRo.MS.OData.Common.DynamicLinq;

using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using Microsoft.Data.Edm.Library;

namespace ZalviRo.MS.OData.OrderBy.DynamicLinq
{
    public class DynamicLinqOrderByExecutor : IRowsProvider2
    {
        IRowsProvider2 _rowsProvider2;
        string _orderByStr;
        ITypeInformation _typeInformation;

        public DynamicLinqOrderByExecutor(IRowsProvider2 rowsProvider2, string orderByStr, ITypeInformation typeInformation)
        {
            _rowsProvider2 = rowsProvider2;
            _orderByStr = orderByStr;
            _typeInformation = typeInformation;
        }

        public DynamicLinqOrderByExecutor(IRowsProvider rowsProvider, string orderByStr, ITypeInformation typeInformation)
        {
            // A plain IRowsProvider is adapted to IRowsProvider2 so the rest of the class works
            // with one interface.
            _rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            _orderByStr = orderByStr;
            _typeInformation = typeInformation;
        }

        public IFieldInfo[] Fields
        {
            get
            {
                return _rowsProvider2.Fields;
            }
        }

        public IEnumerable<object[]> AsEnumerable()
        {
            var queryable = _typeInformation.AsEnumerable(_rowsProvider2.AsEnumerable()).AsQueryable();
            System.Collections.IEnumerable queryableOrdered;
            // A null string leaves rows in source order.
            if (_orderByStr != null)
            {
                // Example: "Name desc,ID" sorts by Name descending, then by ID ascending; the
                // names must match properties of the typed objects.
                queryableOrdered = System.Linq.Dynamic.DynamicQueryable.OrderBy(queryable, _orderByStr);
            }
            else
            {
                queryableOrdered = queryable;
            }

            foreach (var item in queryableOrdered)
            {
                // Each item must implement IGetSetData; otherwise the as-cast yields null and
                // GetData throws NullReferenceException.
                object[] row = (item as IGetSetData).GetData();
                yield return row;
            }
        }

        private bool _disposed = false;

        public void Dispose()
        {
            // The flag makes repeated Dispose calls do nothing.
            if (!_disposed)
            {
                if (_rowsProvider2 != null)
                {
                    _rowsProvider2.Dispose();
                    _rowsProvider2 = null;
                }
                _disposed = true;
            }
        }


    }
}
