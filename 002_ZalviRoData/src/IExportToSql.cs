/*
 * Exports the rows supplied by an IExportToSqlHelper to a named SQL table, with a row limit and a
 * cancel flag.
 */
using System;

namespace ZalviRo.Data
{
	public interface IExportToSql
	{
		void Export(IExportToSqlHelper exportToSqlHelper, string sqlTableName, Enum options);
		int MaxExportedRows
		{
			get;
			set;
		}
		bool Cancel
		{
			get;
			set;
		}
	}
}
