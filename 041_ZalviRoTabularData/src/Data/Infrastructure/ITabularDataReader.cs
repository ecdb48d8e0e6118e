/*
 * Gives access to the rows provider behind an implementing reader.
 */
using System.Data.Common;

namespace ZalviRo.TabularData.Data.Infrastructure
{
    public interface ITabularDataReader
    {
        IRowsProvider RowsProvider { get; }
    }
}
