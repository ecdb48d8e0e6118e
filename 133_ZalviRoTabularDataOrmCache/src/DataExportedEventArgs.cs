/*
 * Delegate for handlers of a data-exported event, given sender and DataExportedEventArgs.
 */
using ZalviRo.TabularData.OrmCache.Indexes;

namespace ZalviRo.TabularData.OrmCache
{
    public delegate void DataExportedHandler(object sender, DataExportedEventArgs e);
}
