/*
 * Wraps an existing data reader and adds the table path and data source supplied by a separate
 * IAlreadyExportedInSqlServer object.
 */
using ZalviRo.Data.Reader.Reusable;
using System.Data;

namespace ZalviRo.D7Sql.Arguments.Execute.Export
{
    /// <summary>
    /// Export staging recognises the reader through IAlreadyExportedInSqlServer. When DataSource
    /// matches the staging connection's data source, the staging step maps the table by name and
    /// does not copy its rows.
    /// </summary>
    public class AlreadyExportedInSqlServerDataReader: DataReader, IAlreadyExportedInSqlServer
    {
        IAlreadyExportedInSqlServer _alreadyExportedInSqlServer;
        public AlreadyExportedInSqlServerDataReader(IAlreadyExportedInSqlServer alreadyExportedInSqlServer,
            MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName, string tableName, IDataReader reader):base(mapSelectedFieldToActualFieldName,tableName,reader)
        {
            _alreadyExportedInSqlServer = alreadyExportedInSqlServer;
        }
        #region IAlreadyExportedInSqlServer Members

        /// <summary>
        /// Forwards to the wrapped object, so the path is whatever that object reports at the time
        /// of the call.
        /// </summary>
        public string TablePath
        {
            get { return _alreadyExportedInSqlServer.TablePath; }
        }

        public string DataSource
        {
            get { return _alreadyExportedInSqlServer.DataSource; }
        }

        #endregion
    }
    
}
