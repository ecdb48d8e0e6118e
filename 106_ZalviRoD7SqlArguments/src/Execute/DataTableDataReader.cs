/*
 * Builds a reader over an in-memory DataTable, taking its name from the DataTable and passing a
 * null reader to the base.
 */
using System.Data;
using ZalviRo.Data.Reader;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class DataTableDataReader : DataReader
		{
		public DataTableDataReader (MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName, DataTable dt) : base(mapSelectedFieldToActualFieldName,  dt.TableName, null)	{ this.dt = dt; }
		}
	}
