/*
 * Wraps a plain IDataReader in an IDataReaderProviderImpl so it can act as a DataReaderBase
 * carrying a table name and a selected-to-actual field-name map.
 */
using System;

using System.Data;
using ZalviRo.Data.Reader;

using ZalviRo.Data.Reader.Reusable;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class DataReader : DataReaderBase
		{
		public DataReader(MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName, String tableName, IDataReader reader) : base(mapSelectedFieldToActualFieldName, tableName, new IDataReaderProviderImpl(reader)) { }
		}
	}
