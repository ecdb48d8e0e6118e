/*
 * Sorts the rows of a row provider with a Dynamic LINQ order-by string while passing the
 * provider's field list through unchanged. The type information turns rows into typed objects,
 * IQueryable.OrderBy(string) orders them, and the results are turned back into object arrays. The
 * executor owns the wrapped provider and disposes it only once. After Dispose the provider
 * reference is null, so Fields and AsEnumerable must not be used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic;
using System.Linq.Expressions;

using ZalviRo.MS.OData.Common.DynamicLinq;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;

namespace ZalviRo.MS.OData.OrderBy.DynamicLinq
{
	/// <summary>
	/// This Executor reads the rows from a datasource (ie: IRowsProvider)
	/// and sorts them with a DynamicLinq orderBy expression
	/// </summary>
	public class DynamicLinqOrderByExecutor : IRowsProvider2, IDisposable
	{
		public DynamicLinqOrderByExecutor(IRowsProvider2 rowsProvider2, string orderByStr, ZalviRo.Linq.Dynamic.ITypeInformation typeInformation)
		{
			_rowsProvider2 = rowsProvider2;
			_orderByStr = orderByStr;
			_typeInformation = typeInformation;
		}

		/// <summary>
		/// The IRowsProvider is adapted to IRowsProvider2 so that both constructors lead to the
		/// same fields and code path.
		/// </summary>
		public DynamicLinqOrderByExecutor(IRowsProvider rowsProvider, string orderByStr, ZalviRo.Linq.Dynamic.ITypeInformation typeInformation)
		{
			IRowsProvider2 rowsProvider2 = new RowsProvider2WithIRowsProvider(rowsProvider);

			_rowsProvider2 = rowsProvider2;
			_orderByStr = orderByStr;
			_typeInformation = typeInformation;
		}

		#region IRowsProvider2 and IRowsProvider Members

		public IFieldInfo[] Fields
		{
			get
			{
				return _rowsProvider2.Fields;
			}
		}

		/// <summary>
		/// Runs lazily: nothing is read or sorted until the result is enumerated, and each
		/// enumeration reads the provider again. A null order string keeps the provider's row
		/// order.
		/// </summary>
		public IEnumerable<object[]> AsEnumerable()
		{
			var enumerableRes = _typeInformation.AsEnumerable(_rowsProvider2.AsEnumerable());

			var queryableRes = enumerableRes.AsQueryable();

			IEnumerable res;

			if (_orderByStr != null)
			{
				res = queryableRes.OrderBy(_orderByStr);
			}
			else
			{
				res = queryableRes;
			}

			ZalviRo.Linq.Dynamic.IGetSetData dynObj;

			foreach (object item in res)
			{
				// Each item must implement IGetSetData, whose GetData gives the row back as an
				// object array.
				dynObj = item as ZalviRo.Linq.Dynamic.IGetSetData;
				var dynRow = dynObj.GetData();
				yield return dynRow;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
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

		#endregion

		private IRowsProvider2 _rowsProvider2;
		private string _orderByStr;

		ZalviRo.Linq.Dynamic.ITypeInformation _typeInformation;

		private bool _disposed = false;
	}
}
