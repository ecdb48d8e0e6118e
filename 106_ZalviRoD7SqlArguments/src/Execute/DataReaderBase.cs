/*
 * Extends the reusable reader base with a selected-field to actual-field name map that travels
 * with the reader. When Executor receives a reader of this type, it merges this map instead of
 * reading column names by position.
 */
using System;

using ZalviRo.Data.Reader;

using ZalviRo.Data.Reader.Reusable;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class DataReaderBase : ZalviRo.Data.Reader.Reusable.DataReaderBase
		{
		MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName;
		public DataReaderBase(MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName, String tableName, IDataReaderProvider iDataReaderProvider) : base (tableName, iDataReaderProvider)
			{
			this.mapSelectedFieldToActualFieldName = mapSelectedFieldToActualFieldName;
			}

		public MapSelectedFieldToActualFieldName MapSelectedFieldToActualFieldName { get { return mapSelectedFieldToActualFieldName; } }
		}
	}
