/*
 * Exports a whole DataSet to SQL, using a name prefix, options and a settable row limit.
 */
using System;
using System.Data;

namespace ZalviRo.Data
{
	public interface IExportDataSetToSql
	{
		void Export(DataSet ds, string prefix, Enum options);
		int MaxExportedRows
		{
			get;
			set;
		}
	}
}
