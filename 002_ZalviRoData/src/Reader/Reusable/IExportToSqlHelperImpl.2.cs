/*
 * Adapts a reusable reader for the exporter. Columns are built once at construction from a
 * non-reusable reader request, and GetDataReader later asks again with the willReuse flag,
 * ignoring the extra column info.
 */
using System.Data;

using ZalviRo.Data.DataColumnExtendedProperties;

namespace ZalviRo.Data.Reader.Reusable {
	public class IExportToSqlHelperImpl : IExportToSqlHelperImplBase, IExportToSqlHelper {
		private IReusableDataReader reader;
		bool willReuse;
		private DataColumnCollection columns;

		public IExportToSqlHelperImpl(IReusableDataReader reader, bool willReuse) {
			this.reader = reader;
			this.willReuse = willReuse;

			createColumns();
		}

		public DataColumnCollection Columns {
			get {
				return columns;
			}
		}

		public IDataReader GetDataReader(IDataColumnExtraInfo[] iDataColumnsExtraInfo) {
			return reader.GetDataReader(willReuse);
		}

		private void createColumns() {
			columns = IExportToSqlHelperImplWithIDataReader.CreateColumns(reader.GetDataReader(false));
		}
	}
}
