/*
 * Adapts a reusable reader for an SQL exporter. The constructor reads the columns from a
 * non-reusable reader, and GetDataReader hands out readers with the willReuse flag, ignoring the
 * extra column info.
 */
using System.Data;
using ZalviRo.Data.Reader;
using ZalviRo.Data.DataColumnExtendedProperties;

namespace ZalviRo.Data.Reader.Reusable
{
    public class IExportToSqlHelperImpl 
        :  IExportToSqlHelperImplBase
        , IExportToSqlHelper
    {
        public IExportToSqlHelperImpl(IReusableDataReader reader, bool willReuse)
        {
            this.reader = reader;
            this.willReuse = willReuse;
            createColumns();
        }
        IReusableDataReader reader;

        DataColumnCollection columns;
        public DataColumnCollection Columns
        {
            get { return columns; }
        }

        bool willReuse;


        public IDataReader GetDataReader(ZalviRo.Data.DataColumnExtendedProperties.IDataColumnExtraInfo[] iDataColumnsExtraInfo)
        {
            return reader.GetDataReader(willReuse);
        }
        
        private void createColumns()
        {
            // This counts as a use of the reader, so a reader with reusability disabled then
            // rejects reusable requests.
            this.columns = IExportToSqlHelperImplWithIDataReader.CreateColumns(this.reader.GetDataReader(false));
        }
    }
}
