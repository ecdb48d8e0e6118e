/*
 * Runs a Dynamic LINQ query string over the rows of a provider and yields the matching rows again
 * as object arrays. ITypeInformation turns the rows into typed objects, which are exposed as an
 * IQueryable under the type's name, and the query text is parsed against that name. PrepareQuery
 * does this once, and runs lazily on first enumeration if it was not called. OrderBy, when set, is
 * applied on every enumeration, and disposing disposes the wrapped provider.
 */
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Linq.Dynamic;
using System.Linq.Dynamic;
using System.Linq.Expressions;
using System.Reflection;
using ZalviRo.MS.OData.Common;

namespace ZalviRo.MS.OData.Filter.DynamicLinq
{
    public class DynamicLinqFilterExecutor : IRowsProvider2, IDisposable
    {
        private IRowsProvider2 _rowsProvider2;
        private string _queryStr = null;
        private ITypeInformation _typeInformation;
        private MethodInfo _createQueryMethod;
        public IQueryable Query { get; private set; }
        public string OrderBy { get; set; }

        #region constructor
        public DynamicLinqFilterExecutor(IRowsProvider2 rowsProvider2, string queryStr, ITypeInformation typeInformation)
        {
            _rowsProvider2 = rowsProvider2;
            _queryStr = queryStr;
            _typeInformation = typeInformation;

            this.GetCreateQueryMethod();
        }
        /// <summary>
        /// Accepts a string-row provider by first wrapping it, so its cells are parsed into typed
        /// values before querying.
        /// </summary>
        public DynamicLinqFilterExecutor(ZalviRo.MS.OData.Data.IRowsProvider rowsProvider, string queryStr, ITypeInformation typeInformation)
        {
            _rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);
            _queryStr = queryStr;
            _typeInformation = typeInformation;

            this.GetCreateQueryMethod();
        }
        #endregion constructor

        /// <summary>
        /// Finds the generic IQueryProvider.CreateQuery&lt;T&gt; and closes it over the row type,
        /// so Query comes back typed rather than as a plain IQueryable. Both constructors call it
        /// because CreateQuery depends on it.
        /// </summary>
        private void GetCreateQueryMethod()
        {
            var method = typeof(IQueryProvider).GetMethods().Where(data => data.Name == "CreateQuery" && data.IsGenericMethod).FirstOrDefault();
            var genericMethod = method.MakeGenericMethod(_typeInformation.Type);

            _createQueryMethod = genericMethod;
        }
        private IQueryable CreateQuery(IQueryProvider iqp, Expression expression)
        {
            var ret = _createQueryMethod.Invoke(iqp, new object[] { expression }) as IQueryable;
            return ret;
        }

        /// <summary>
        /// The data context maps the row type's name to the queryable, which is how a name used in
        /// the query text finds its source. The parse result is typed as
        /// _typeInformation.QueryableType.
        /// </summary>
        public void PrepareQuery()
        {
            var iqueryable = _typeInformation.AsEnumerable(_rowsProvider2.AsEnumerable()).AsQueryable();
            var name = _typeInformation.Type.Name;

            var dataContext = new Dictionary<string, object>();
            dataContext.Add(name, iqueryable);

            var expression = System.Linq.Dynamic.DynamicExpression.Parse(_typeInformation.QueryableType, _queryStr, dataContext);
            Query = CreateQuery(iqueryable.Provider, expression);
        }

        public IFieldInfo[] Fields => _rowsProvider2.Fields;

        public IEnumerable<object[]> AsEnumerable()
        {
            if (Query == null)
            {
                this.PrepareQuery();
            }

            var query = Query;
            if (OrderBy != null)
            {
                query = query.OrderBy(OrderBy);
            }

            // Each result is cast to IGetSetData, whose GetData returns the row's values as an
            // object array.
            foreach (var rowObj in query)
            {
                var row = (rowObj as ZalviRo.Linq.Dynamic.IGetSetData).GetData();
                yield return row;
            }
        }

        private bool _disposed = false;
        public void Dispose()
        {
            if (!_disposed)
            {
                if(_rowsProvider2 != null)
                {
                    _rowsProvider2.Dispose();
                    _rowsProvider2 = null;
                }

                _disposed = true;
            }
        }
    }
}
