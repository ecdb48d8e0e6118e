namespace ZalviRo.Google.Visualization.DataSource.Query
{
    /// <summary>
    /// A parsed query as the helper hands it out; the JNI wrappers are cast back to their own type.
    /// </summary>
    public interface IQuery
    {
    }

    public interface IQuery<TQuery> : IQuery
    {
        TQuery GetUnderlyingQuery();
    }

    /// <summary>
    /// A loaded data table as the helper hands it out.
    /// </summary>
    public interface IDataTable
    {
    }

    public interface IDataTable<TDataTable> : IDataTable
    {
        TDataTable GetUnderlyingDataTable();
    }

    /// <summary>
    /// Names the query and table types a query helper works with.
    /// </summary>
    public interface IQueryHelper<TQuery, TDataTable>
    {
    }
}
