/*
 * Supplies an export with its column collection and a data reader built from per-column extra
 * info.
 */
using System.Data;
using ZalviRo.Data.DataColumnExtendedProperties;

namespace ZalviRo.Data
{
	public interface IExportToSqlHelper
	{
		IDataReader GetDataReader(IDataColumnExtraInfo[] iDataColumnsExtraInfos);
		DataColumnCollection Columns { get; }
	}
}
