/*
 * Runs a Dynamic LINQ query string over rows from a row provider and yields the matching rows. The
 * constructors store the provider, query text and type information, then close
 * IQueryProvider.CreateQuery over the entity type. PrepareQuery turns each row into a typed
 * object, parses the query with that sequence bound to the type's name, and stores the resulting
 * IQueryable. AsEnumerable prepares on first use, applies OrderBy if set, and converts each result
 * back to an object array.
 */
using ZalviRo.Linq.Dynamic;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using System;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Reflection;

namespace ZalviRo.MS.OData.Filter.DynamicLinq
{
    public class DynamicLinqFilterExecutor : IRowsProvider2, IDisposable
    {
        IRowsProvider2 _rowsProvider2;
        string _queryStr;
        ITypeInformation _typeInformation;
        MethodInfo _createQueryMethod;

        public IQueryable Query { get; private set; }
        public string OrderBy { get; set; }

        public DynamicLinqFilterExecutor(IRowsProvider2 rowsProvider2, string queryStr, ITypeInformation typeInformation)
        {
            _rowsProvider2 = rowsProvider2;
            _queryStr = queryStr;
            _typeInformation = typeInformation;
            // Must run after _typeInformation is set, because it reads the entity type.
            GetCreateQueryMethod();
        }
        public DynamicLinqFilterExecutor(IRowsProvider rowsProvider, string queryStr, ITypeInformation typeInformation)
        {
            // Wraps the older provider so the rest of the class sees only IRowsProvider2.
            _rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            _queryStr = queryStr;
            _typeInformation = typeInformation;
            GetCreateQueryMethod();
        }

        void GetCreateQueryMethod()
        {
            Type type = typeof(IQueryProvider);
            var methods =
              from data in type.GetMethods()
              where data.Name == "CreateQuery" && data.IsGenericMethod
              select data;
            var method = methods.FirstOrDefault();
            // FirstOrDefault relies on CreateQuery<TElement> being the only generic CreateQuery on
            // IQueryProvider.
            _createQueryMethod = method.MakeGenericMethod(_typeInformation.Type);

        }

        IQueryable CreateQuery(IQueryProvider iqp, Expression expression)
        {
            var query = _createQueryMethod.Invoke(iqp, new[] { expression }) as IQueryable;
            return query;
        }

        public void PrepareQuery()
        {

            var IObjEnumerable = _typeInformation.AsEnumerable(_rowsProvider2.AsEnumerable());
            var q = IObjEnumerable.AsQueryable();

            var entityName = _typeInformation.Type.Name;
            var par = new System.Collections.Generic.Dictionary<string, object>();
            // The query string names its source by the entity type's simple name, as in
            // CUSTomer.Where(...), so that identifier is bound to the queryable here.
            par.Add(entityName, q);

            var exp1 = System.Linq.Dynamic.DynamicExpression.Parse(_typeInformation.QueryableType, _queryStr, par);
            Query = CreateQuery(q.Provider, exp1);
        }

        public IFieldInfo[] Fields
        {
            get
            {
                return _rowsProvider2.Fields;
            }
        }

        public System.Collections.Generic.IEnumerable<object[]> AsEnumerable()
        {
            if (Query == null)
                PrepareQuery();
            var query = Query;
            if (OrderBy != null)
                query = query.OrderBy(OrderBy);

            foreach (var data in query)
            {
                var getSetData = data as IGetSetData;
                yield return getSetData.GetData();
            }
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // Disposes the wrapped provider once and drops it; later calls find the flag set
                // and do nothing.
                if (_rowsProvider2 != null)
                {
                    _rowsProvider2.Dispose();
                    _rowsProvider2 = null;
                }
                _disposed = true;
            }
        }

        bool _disposed;
    }
}
