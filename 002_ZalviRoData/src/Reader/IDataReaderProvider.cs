/*
 * Supplies an IDataReader whenever one is requested.
 */
using System.Data;

namespace ZalviRo.Data.Reader
{
	public interface IDataReaderProvider
	{
		IDataReader GetDataReader();
	}
}
