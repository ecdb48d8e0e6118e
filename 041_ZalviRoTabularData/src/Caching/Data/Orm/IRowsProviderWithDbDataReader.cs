/*
 * Gives access to the DbDataReader behind a rows provider. RowsProviderWithDbDataReader returns
 * its own reader.
 */
namespace ZalviRo.TabularData.Caching.Data.Orm
{
    public interface IRowsProviderWithDbDataReader
    {
        System.Data.Common.DbDataReader UnderlyingDbDataReader { get; }
    }
}
