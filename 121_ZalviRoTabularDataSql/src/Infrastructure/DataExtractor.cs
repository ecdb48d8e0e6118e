/*
 * Supplies the executor with one data reader per query table and owns those readers until
 * disposed. Execute resolves the table's entity, turns each equality criterion into a typed
 * parameter value and gets rows from the tabular-data provider. It wraps the provider's reader in
 * xDataReader, which exposes only the selected fields by remapping ordinals onto the entity's
 * field order. The result is marked as already exported when the reader, or the reader beneath its
 * ORM provider, is already in SQL Server. The latest rows provider is kept under lock(this) for
 * Cancel. ExecutorHelper gives the executor its connection and staging path prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using ZalviRo.TabularData.Data;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Metadata;
using ZalviRo.D7Sql.Arguments.Execute;
using ZalviRo.D7Sql.Arguments.Execute.Export;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Reader;
using ZalviRo.TabularData.Caching.Data.Orm;
using ZalviRo.TabularData.Caching.Data;
using ZalviRo.TabularData.Data.Infrastructure;

namespace ZalviRo.TabularData.Sql.Infrastructure
{
	/// <summary>
	/// Execute runs once per table, so readers accumulate in _readersToDispose and are disposed
	/// together.
	/// </summary>
	internal class DataExtractor : IExtractData
		{
			public DataExtractor(IProvider tabularDataProvider)
			{
				_tabularDataProvider = tabularDataProvider;
			}

			public void Cancel()
			{
				// Pairs with the lock in Execute, so Cancel reaches the provider set most
				// recently; a provider that is not an ICancelableRowsProvider is left running.
				lock (this)
				{
					ICancelableRowsProvider rowsProvider = _currentRowsProvider as ICancelableRowsProvider;
					if (rowsProvider != null)
					{
						rowsProvider.Cancel();
					}
				}
				
			}

		/// <summary>
		/// Rows of one table of the query: the entity at TablePath, read with the equality criteria
		/// as its parameter values (each converted to its field's type), exposing the selected
		/// fields in their order, named by the table's path. A reader already exported in the staging server is handed on as
		/// such, so the exporter references its table in place.
		/// </summary>
		public ZalviRo.Data.Reader.Reusable.IReusableDataReader Execute(ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
		{
			ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData.CheckContraints(oneTableData);
			IEntity entity = _tabularDataProvider.EntitiesProvider.FromPath(oneTableData.TablePath);

			var values = new Dictionary<string, object>();
			for (int i = 0; i < oneTableData.LeftFieldEqualPredicat.Count; i++)
			{
				string name = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(oneTableData.LeftFieldEqualPredicat[i], '"');
				// A criterion name is looked up among the entity's parameters, or the entity
				// itself when it has none, then among its fields; an unmatched name keeps its raw,
				// unconverted data.
				IFieldInfo fieldInfo = (entity.Parameters ?? entity).FindField(name) ?? entity.FindField(name);
				object data = oneTableData.RightFieldEqualPredicat[i].Data;
				// Two criteria on the same name leave the later value.
				values[name] = fieldInfo == null ? data : ConvertSingleIValue(data, fieldInfo.Type);
			}

			IRowsProvider rowsProvider = _tabularDataProvider.RowsProviderProvider.GetRowsProvider(entity, new ParametersEntityValues(values));
			lock (this)
			{
				_currentRowsProvider = rowsProvider;
			}
			DbDataReader reader = rowsProvider.AsDbDataReader(true);
			// The raw reader is tracked here because the returned readers only wrap it, so Dispose
			// still closes it.
			_readersToDispose.Add(reader);

			IOrmRowsProvider ormRowsProvider;
			IAlreadyExportedInSqlServer alreadyExported = FindOutIfADbDataReaderIsOrUsesAnIAlreadyExportedInSqlServer(reader, out ormRowsProvider);
			// no field named (SELECT *): every field of the entity
			IList<string> fields = oneTableData.SelectedFields.Count == 0 ? entity.Fields.Select(f => f.Name).ToList() : oneTableData.SelectedFields;
			// xDataReader looks the undelimited names up in the entity's name-to-ordinal map, so a
			// selected name the entity lacks fails in its constructor.
			var selected = new xDataReader(reader, entity, fields.Select(f => ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(f, '"')).ToList());
			var map = new ZalviRo.D7Sql.Arguments.Execute.MapSelectedFieldToActualFieldName();
			// each selected field to the name its column is exported under
			for (int i = 0; i < fields.Count; i++)
				map[fields[i]] = selected.GetName(i);
			// named by its path in the source (undelimited), which the exporter maps to its staged
			// table and the path replacer looks up
			string tableName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(oneTableData.TablePath, '.', '"');
			// Both reader kinds carry the same field map, table name and remapped reader; only the
			// already-exported one adds the staged source.
			if (alreadyExported != null)
				return new AlreadyExportedInSqlServerDataReader(alreadyExported, map, tableName, selected);
			return new ZalviRo.D7Sql.Arguments.Execute.DataReader(map, tableName, selected);
		}

		/// <summary>
		/// A DateTime field given a non-DateTime, non-null value is parsed from its string form in
		/// the DDI standard format; anything else goes through ChangeType.
		/// </summary>
		static object ConvertSingleIValue(object data, Type targetType)
		{
			object valueToce;
			if (targetType == typeof(DateTime) && data != null && data != DBNull.Value && data.GetType() != typeof(DateTime))
			{
				valueToce = Helper.DdiStandardFormatToDateTime(data.ToString(), false);
			}
			else
			{
				valueToce = ChangeType(data, targetType);
			}
			return valueToce;
		}

		/// <summary>
		/// Checks the reader itself first. Failing that, for a tabular-data reader backed by an ORM
		/// provider, it checks the DbDataReader under that provider's underlying provider.
		/// Otherwise it returns null. ormRowsProvider is set whenever an ORM provider is found,
		/// even if no exported reader is.
		/// </summary>
		static IAlreadyExportedInSqlServer FindOutIfADbDataReaderIsOrUsesAnIAlreadyExportedInSqlServer(DbDataReader reader, out IOrmRowsProvider ormRowsProvider)
		{
			ormRowsProvider = null;
			IAlreadyExportedInSqlServer alreadyExportedInSqlServer = null;
			alreadyExportedInSqlServer = reader as IAlreadyExportedInSqlServer;
			if (alreadyExportedInSqlServer == null)
			{
				if (reader is ITabularDataReader)
				{
					IRowsProvider rowsProvider = (reader as ITabularDataReader).RowsProvider;
					if (rowsProvider is IOrmRowsProvider)
					{
						ormRowsProvider = (IOrmRowsProvider)rowsProvider;
						IRowsProvider underlyingRowsProvider = ormRowsProvider.UnderlyingRowsProvider;
						if (underlyingRowsProvider is IRowsProviderWithDbDataReader)
						{
							DbDataReader dbReader = ((IRowsProviderWithDbDataReader)underlyingRowsProvider).UnderlyingDbDataReader;
							if (dbReader is IAlreadyExportedInSqlServer)
							{
								alreadyExportedInSqlServer = (IAlreadyExportedInSqlServer)dbReader;
							}
						}
					}
				}
			}
			return alreadyExportedInSqlServer;
		}

		/// <summary>
		/// Null, or any value whose text is "NULL", gives null. For bool, a value convertible to
		/// int maps non-zero to true, so "1" gives true and 0 false. A value like "true" makes the
		/// int conversion throw and falls through to Convert.ChangeType, which parses it.
		/// </summary>
		static object ChangeType(object obj, Type targetType)
		{
			if (obj == null || "NULL" == obj.ToString())
			{
				return null;
			}
			else if (targetType == typeof(bool))
			{
				try
				{
					int iBool = (int)System.Convert.ChangeType(obj, typeof(int));
					return iBool != 0;
				}
				catch (Exception)
				{
					//Let's do the job with the below Convert.ChangeType()
				}
			}
			return System.Convert.ChangeType(obj, targetType);
		}

		public void Dispose()
		{
			Dispose(true);
		}

		/// <summary>
		/// The list is cleared after disposing, so no reader is disposed twice.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				_disposed = true;
				foreach (IDataReader reader in _readersToDispose)
				{
					reader.Dispose();
				}
				_readersToDispose.Clear();
			}
		}

		IList<IDataReader> _readersToDispose = new List<IDataReader>();
		IRowsProvider _currentRowsProvider;
		bool _disposed = false;
		IProvider _tabularDataProvider;
	}

	/// <summary>
	/// Ordinal i of this reader is the i-th selected field. For example, entity fields (A, B, C)
	/// with selection (C, A) give the map {0→2, 1→0}, so GetName(0) returns the underlying name of
	/// C.
	/// </summary>
	class xDataReader : ZalviRo.Data.Reader.DbDataReaderBase
	{
		DbDataReader _reader;
		Dictionary<int, int> _mapOrdinalToUnderlyingReaderOrdinal;
		
		public xDataReader(DbDataReader reader, IEntity entity, IList<string> selectedFields)
		{
			_reader = reader;
			IDictionary<string, int> name2OrderInEntity = entity.Fields.ToDictionaryNameToOrdinal();
			_mapOrdinalToUnderlyingReaderOrdinal = new Dictionary<int, int>();
			for (int i = 0; i < selectedFields.Count; i++)
			{
				_mapOrdinalToUnderlyingReaderOrdinal[i] = name2OrderInEntity[selectedFields[i]];
			}
		}
		
		protected override DataTable doGetSchemaTable()
		{
			return _reader.GetSchemaTable();
		}
		
		protected override object doGetData(int i)
		{
			return _reader[_mapOrdinalToUnderlyingReaderOrdinal[i]];
		}
		
		/// <summary>
		/// Read and Close go straight to the underlying reader, so rows advance in step with it.
		/// </summary>
		public override bool Read()
		{
			return _reader.Read();
		}

		public override void Close()
		{
			_reader.Close();
		}

		public override int FieldCount
		{
			get { return _mapOrdinalToUnderlyingReaderOrdinal.Count; }
		}


		public override Type GetFieldType(int i)
		{
			return _reader.GetFieldType(_mapOrdinalToUnderlyingReaderOrdinal[i]);
		}

		public override string GetName(int i)
		{
			return _reader.GetName(_mapOrdinalToUnderlyingReaderOrdinal[i]);
		}
	}

	/// <summary>
	/// Given to the Executor, which takes its connection and the prefix under which exported tables
	/// are addressed.
	/// </summary>
	class ExecutorHelper : IExecutorHelper
	{
		public ExecutorHelper(IDbConnectionProvider dbConnectionProvider)
		{
			_dbConnectionProvider = dbConnectionProvider;
		}

		public virtual System.Data.Common.DbConnection GetConnection()
		{
			return (System.Data.Common.DbConnection)_dbConnectionProvider.GetConnection("ZalviRo.TabularData.Sql.Infrastructure.ExecutorHelper.GetConnection");
		}

		/// <summary>
		/// Gives database.schema, with the schema in double quotes, for example Staging."dbo"; the
		/// database alone where it has no schemas (e.g. main on SQLite).
		/// </summary>
		public string GetPathPrefixForExportedTable()
		{
			string stagingDatabase = _dbConnectionProvider.GetStagingDatabase();
			string prefix2 = GetDelimitedUserDefaultSchema();
			return string.IsNullOrEmpty(prefix2) ? stagingDatabase : stagingDatabase + "." + prefix2;
		}

		private string GetDelimitedUserDefaultSchema()
		{
			string stagingDatabase = _dbConnectionProvider.GetStagingDatabase();
			string userDefaultSchema = _dbConnectionProvider.GetUserDefaultSchema(stagingDatabase, null);
			// A null or empty default schema yields null, making the prefix the staging database
			// alone.
			return string.IsNullOrEmpty(userDefaultSchema) ? null : ZalviRo.Data.Helper.AddDelimiter(userDefaultSchema, '\"');
		}

		IDbConnectionProvider _dbConnectionProvider;
	}
}
