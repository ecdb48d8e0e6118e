/*
 * Adjusts a DataColumn of a DataTable, given the column's type and extra data.
 */
using System;
using System.Data;

namespace ZalviRo.Data.DataColumnExtendedProperties
{
	public interface IUpdateDataColumn
	{
		void UpdateDataColumn(DataTable dt, DataColumn dc, Type colType,  object extra);
	}
}
