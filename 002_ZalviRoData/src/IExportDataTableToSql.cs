/*
 * Exports one DataTable to a named SQL table, with options and a settable row limit.
 */
using System;
using System.Data;

namespace ZalviRo.Data
{
	public interface IExportDataTableToSql
	{
		void Export(DataTable dt, string sqlTableName, Enum options);
		int MaxExportedRows
		{
			get;
			set;
		}
	}
}
