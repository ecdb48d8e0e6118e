/*
 * Exports a DataReaderSet to SQL with a prefix and options, stating whether the readers will be
 * reused.
 */
using System;

namespace ZalviRo.Data.Reader.Reusable
{
	public interface IExportIDataReaderSetToSql
	{
		void Export(DataReaderSet ds, bool willReuseReaders, string prefix, Enum options);
		int MaxExportedRows
		{
			get;
			set;
		}
	}
}
