/*
 * Named reader source whose GetDataReader call states whether the reader should be reusable.
 */
using System.Data;

using ZalviRo.Data.Reader;

namespace ZalviRo.Data.Reader.Reusable
{
	public interface IReusableDataReader
	{
		string TableName { get; set; }
		IDataReader GetDataReader(bool reusable);
	}
}
