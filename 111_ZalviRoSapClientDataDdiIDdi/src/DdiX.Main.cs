/*
 * Supplies the row source behind DdiX's query calls and the helpers its SQL pipeline uses. When
 * the query text parses as ERPconnect ReadTable XML, readTableFirstData starts an asynchronous
 * table read. It then reworks the reader's schema from the SAP field list and picks a converter
 * per column that turns SAP date and time strings into timestamp escape text. Otherwise parseSql,
 * extractParameters, execute, translateSQL and execute(string) rewrite the SELECT, run the
 * extraction on SAP into temp tables and run the final query through a second COM DDI object.
 * State lives in m, and the SQL Server export connection and default schema are created lazily and
 * reused.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Reflection;
using System.Windows.Forms;

using ZalviRo.D7Sql;
using ZalviRo.dordelix.Environment;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
	partial class DdiX
	{
		#region RFCs functions
		/// <summary>
		/// Calls reconnectIfNeeded first, so once connect has run the caller gets a connection
		/// built from the current saved settings, even after a configuration change or a
		/// Disconnect.
		/// </summary>
		public R3connection GetR3connection()
		{
			reconnectIfNeeded();
			return m.conn;
		}
		#endregion

		#region Catalog explore functions

		#region IExecutorHelper Members
		/// <summary>
		/// Gives the export code the shared, lazily opened SQL Server connection held in m rather
		/// than a new one. abortIntegration closes and drops it, so a caller must not keep it
		/// across queries.
		/// </summary>
		System.Data.Common.DbConnection ZalviRo.D7Sql.Arguments.Execute.Export.IExecutorHelper.GetConnection()
		{
			return getCnxForExportAndCleanup();
		}

		/// <summary>
		/// Puts the export database name in front of the double-quoted user default schema read
		/// through the export connection.
		/// </summary>
		public string GetPathPrefixForExportedTable()
		{
			return "ZalviRoWebServices." + getDelimitedUserDefaultSchema();
		}
		#endregion

		#endregion

		#region XML read table fields (Windows + NAP + C#)

		/// <summary>
		/// Returns whether a first row is available. An XmlException from FromXML propagates, so
		/// firstData can fall back to treating the text as SQL. The "schema" option caps the read
		/// at one row and then serves the reworked schema rows themselves as the result. The
		/// "noreworkschema" option keeps the provider schema and converts nothing.
		/// </summary>
		private bool readTableFirstData(string SQL)
		{
			bool schemaOnly = false;
			bool norework = false;

			var r3conn = GetR3connection();

			try
			{
				try
				{
					m.readerHlp = ERPconnect.Tables.ReadTableAsync.FromXML(r3conn, SQL, false);

					if (m.readerHlp.Options.Contains("schema"))
					{
						schemaOnly = true;
						m.readerHlp.RowCount = 1;
					}

					if (m.readerHlp.Options.Contains("noreworkschema"))
					{
						norework = true;
					}
				}
				catch (System.Xml.XmlException)
				{
					throw;
				}

				m.readerHlp.Start();

				m.reader = m.readerHlp.DataReader;

				// Runs after m.reader is assigned, because readTableGetSchemaTable reads that
				// reader's schema and sizes convertFunctions from it.
				m.schema = readTableGetSchemaTable(norework);

				if (schemaOnly)
				{
					// Swaps to a reader over the schema table, so the rows returned describe
					// columns rather than data. The new schema describes the schema table's own
					// columns, and each of them passes through unconverted.
					m.reader = m.schema.CreateDataReader();
					m.schema = m.reader.GetSchemaTable();

					m.convertFunctions = new Func<object, object>[m.schema.Rows.Count];
					for (int i = 0; i < m.convertFunctions.Length; i++)
					{
						m.convertFunctions[i] = noConvert;
					}
				}

				updateCurrentSelectSchema();

				return m.reader.Read();
			}
			catch (Exception)
			{
				throw;
			}
		}

		private System.Data.DataTable readTableBuildCurrentSelectSchema()
		{
			return m.schema;
		}

		private string readTableGetData(short Index)
		{
			object obj = m.reader[Index - 1];
			if (null == obj)
			{
				return null;
			}

			var text = m.convertFunctions[Index - 1](obj);
			if (null == text)
			{
				return "\u0001"; // null is a valid value for datetime columns
			}

			return text.ToString();
		}

		private short readTableGetFieldCount()
		{
			return (short)m.schema.Rows.Count;
		}

		/// <summary>
		/// Matches schema rows to the SAP field list by exact ColumnName and FieldName; when a
		/// field name repeats, the last entry wins. For a match, DataType, ColumnSize, NumericScale
		/// and ProviderType are taken from the ABAP type, length and decimals. A column with no
		/// matching field keeps its provider values, except that ProviderType is set to VarChar.
		/// The slots of convertFunctions line up with the reader's columns.
		/// </summary>
		private System.Data.DataTable readTableGetSchemaTable(bool norework)
		{
			var schema = m.reader.GetSchemaTable();

			m.convertFunctions = new Func<object, object>[schema.Rows.Count];

			if (norework)
			{
				for (int i = 0; i < m.convertFunctions.Length; i++)
				{
					m.convertFunctions[i] = noConvert;
				}

				return schema;
			}

			var fields = m.readerHlp.Fields;
			var map = new Dictionary<string, ERPConnect.Utils.ReadTableField>();

			foreach (ERPConnect.Utils.ReadTableField rtf in fields)
			{
				map[rtf.FieldName] = rtf;
			}

			for (int i = 0; i < schema.Rows.Count; i++)
			{
				var oneRow = schema.Rows[i];

				ERPConnect.Utils.ReadTableField matchingReadTableField;
				if (map.TryGetValue(oneRow["ColumnName"].ToString(), out matchingReadTableField))
				{
					var dataType = Helper.ABAPType2DotNetType(
													matchingReadTableField.ABAPType,
													matchingReadTableField.Length,
													matchingReadTableField.Decimals);
					// Length 8 selects the yyyyMMdd date converter, and any other length of a
					// DateTime column selects the HHmmss time converter.
					if (typeof(DateTime) == dataType)
					{
						if (8 == matchingReadTableField.Length)
						{
							m.convertFunctions[i] = dateStringToDateTime;
						}
						else // 6
						{
							m.convertFunctions[i] = timeStringToDateTime;
						}
					}
					else
					{
						m.convertFunctions[i] = noConvert;
					}
					oneRow[System.Data.Common.SchemaTableColumn.DataType] = dataType;
					oneRow["ColumnSize"] = matchingReadTableField.Length;
					oneRow["NumericScale"] = matchingReadTableField.Decimals;

					// Converts the .NET type to a SQL type and then to a SqlDbType, so
					// ProviderType agrees with the DataType written above.
					var sqlTypeHlp = ZalviRo.dordelix.Misc.Converter.SystemTypeToSqlType(dataType);
					var dbHlp = ZalviRo.dordelix.Misc.Converter.SqlTypeToSqlDbType(sqlTypeHlp, true);
					oneRow[System.Data.Common.SchemaTableColumn.ProviderType] = dbHlp;
				}
				else
				{
					oneRow[System.Data.Common.SchemaTableColumn.ProviderType] = System.Data.SqlDbType.VarChar;
				}
			}

			return schema;
		}

		private object noConvert(object obj)
		{
			return obj;
		}

		private object dateStringToDateTime(object obj)
		{
			if (ZalviRo.Data.Helper.IsNullOrDBNull(obj))
			{
				return null;
			}

			var s = obj.ToString().Trim();
			if (s == string.Empty || s == "00000000")
			{
				return null;
			}

			if (8 != s.Length)
			{
				throw new Exception("Received invalid date [" + s + "]");
			}

			var dt = new DateTime(
				int.Parse(s.Substring(0, 4)),
				int.Parse(s.Substring(4, 2)),
				int.Parse(s.Substring(6, 2))
			);

			// The backslashes make t, s, the quotes and the closing brace literal, so after the
			// leading brace the text reads {ts 'yyyy-MM-dd HH:mm:ss.fff'}.
			s = "{" + dt.ToString("\\t\\s \\'yyyy-MM-dd HH:mm:ss.fff\\'\\}");

			return s;
		}

		/// <summary>
		/// Applies the same rules to HHmmss strings: the length must be 6 and the time is placed on
		/// the fixed day 1900-01-01. For example, 143015 yields {ts '1900-01-01 14:30:15.000'}.
		/// </summary>
		private object timeStringToDateTime(object obj)
		{
			if (ZalviRo.Data.Helper.IsNullOrDBNull(obj))
			{
				return null;
			}

			var s = obj.ToString().Trim();
			if (s == string.Empty || s == "000000")
			{
				return null;
			}

			if (6 != s.Length)
			{
				throw new Exception("Received invalid date [" + s + "]");
			}

			var dt = new DateTime(
				1900, 1, 1,
				int.Parse(s.Substring(0, 2)),
				int.Parse(s.Substring(2, 2)),
				int.Parse(s.Substring(4, 2))
			);

			s = "{" + dt.ToString("\\t\\s \\'yyyy-MM-dd HH:mm:ss.fff\\'\\}");

			return s;
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Removes this instance from the id map so that setInfo can no longer reach it, ignoring
		/// any error from Remove. The SAP and SQL connections are left as they are.
		/// </summary>
		void IDisposable.Dispose()
		{
			lock (mapId2DdiX)
			{
				try
				{
					mapId2DdiX.Remove(m.myID);
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Shared by all instances and keyed by the id from addThisInMap; each access locks this
		/// dictionary. Weak references let a registered instance still be collected, and setInfo
		/// uses the map to find another instance whose query it should cancel.
		/// </summary>
		static Dictionary<long, System.WeakReference<DdiX>> mapId2DdiX = new Dictionary<long, System.WeakReference<DdiX>>();
		/// <summary>
		/// Incremented before use under the map lock, so the first id handed out is 1.
		/// </summary>
		static long nextID = 0;

		#endregion

		#region SQL translation functions
		/// <summary>
		/// These static initializers run during type initialization, before any instance is built.
		/// They receive the D7VISION_PATH environment value and this assembly's folder.
		/// </summary>
		private static dordelix.Environment.AddPathIfNotPresent addVisionPathIfNotPresent = new dordelix.Environment.AddPathIfNotPresent(
				dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH")
		);
		private static dordelix.Environment.AddPathIfNotPresent addVisionPathIfNotPresent2 = new dordelix.Environment.AddPathIfNotPresent(
				System.IO.Path.GetDirectoryName(
						Assembly.GetAssembly(typeof(DdiX)).Location
				),
				true
		);

		/// <summary>
		/// Also built at type initialization, from this assembly's folder, the file pattern
		/// zalviro.*.dll and a name prefix.
		/// </summary>
		private static dordelix.AssemblyResolver.SimpleCurrentDomainAssemblyResolver assemblyResolver =
					new dordelix.AssemblyResolver.SimpleCurrentDomainAssemblyResolver(
							System.IO.Path.GetDirectoryName(
									Assembly.GetAssembly(typeof(DdiX)).Location
							),
							"zalviro.*.dll",
							"zalviro."
					);

		/// <summary>
		/// Appends a semicolon before parsing, returns only the first SELECT found, and disposes
		/// the parser before the tree is used.
		/// </summary>
		private ZalviRo.SqlCells.Wrapper.CellHolder parseSql(string sql)
		{
			ZalviRo.SqlCells.Wrapper.CellHolder cellSelect;
			using (var sqlParser = new ZalviRo.D7Sql.Wrapper.Parser())
			{
				cellSelect = sqlParser.GetFirstSelect(sql + ";");
			}

			return cellSelect;
		}

		/// <summary>
		/// Browse returns a rewritten tree, which replaces the caller's tree through the ref
		/// parameter. The extractor's level-to-fields-and-criteria map is returned for execute.
		/// </summary>
		private ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias extractParameters(
			ref SqlCells.Wrapper.CellHolder cellSelect
		)
		{
			var pextractor = new ZalviRo.D7Sql.Arguments.Parameters.ParametersExtractor(
				new Sap.Client.Data.D7Sql.IArgumentsHelperImpl()
		  );
			var result = pextractor.Browse(cellSelect);
			cellSelect = result;

			var mapLevel2FieldsAndCriterias = pextractor.MapLevel2FieldsAndCriterias;

			return mapLevel2FieldsAndCriterias;
		}

		/// <summary>
		/// Runs the SAP side of the query. On failure every temp table holder is disposed, errors
		/// during that cleanup are ignored, and the original exception is rethrown. On success the
		/// holders go back to the caller, who becomes responsible for disposing them.
		/// </summary>
		private ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias execute(
				ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias,
				out ZalviRo.D7Sql.Arguments.Paths.MapLevelTree2PathMaps mapLevelTree2PathMaps,
				out IList<ZalviRo.Data.TempTablesHolderAndCleaner> tempTablesHolderAndCleanerList
		)
		{
			var iExtractData = new ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.SubLevelExtractDataFactory(
					m.levelsDefinitions
				).GetIExtractData();

			var executor = new Extract.Executor(
				m.levelsDefinitions,
				this
			);

			// The executor is published in m so that cancelQuery's setter and RfcsIDataEnv can
			// reach it. The cancel flag is copied in right after, so a cancel requested before
			// this point still applies.
			lock (this)
			{
				m.currentQueryExecutor = executor;
			}
			executor.Cancel = m.cancelQuery;

			var iExecute = new Extract.IExecuteImpl(executor);

			ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias mapLevelInSqlToTablesFieldsAndCriterias;
			try
			{
				mapLevelInSqlToTablesFieldsAndCriterias = executor.Go(
						iExecute,
						null,
						iExtractData,
						mapLevel2FieldsAndCriterias
				);
			}
			catch (System.Exception)
			{
				tempTablesHolderAndCleanerList = executor.TempTablesHolderAndCleanerList;

				try
				{
					foreach (var holderAndCleaner in tempTablesHolderAndCleanerList)
					{
						holderAndCleaner.Dispose();
					}
				}
				catch (System.Exception)
				{
				}

				throw;
			}

			mapLevelTree2PathMaps = executor.MapLevelTree2PathMaps;
			tempTablesHolderAndCleanerList = executor.TempTablesHolderAndCleanerList;

			// With KeepTempTables set, each holder gets CleanupDisabled before abortIntegration
			// later disposes it.
			if (
				null != tempTablesHolderAndCleanerList
				&&
				m.config.KeepTempTables
			)
			{
				foreach (var holderAndCleaner in tempTablesHolderAndCleanerList)
				{
					holderAndCleaner.CleanupDisabled = true;
				}
			}

			return mapLevelInSqlToTablesFieldsAndCriterias;
		}

		/// <summary>
		/// Serializes the rewritten tree, adds the terminating semicolon again and translates it,
		/// passing the final-select DDI as the target.
		/// </summary>
		private string translateSQL(SqlCells.Wrapper.CellHolder cellSelect)
		{
			var ddiForTranslate = getIDdiForFinalSelectExecution();
			var d7srt = new ZalviRo.D7Sql.Wrapper.Translator();
			var translatedSQL = d7srt.Translate(cellSelect.ToString() + ";", ddiForTranslate);
			return translatedSQL;
		}

		/// <summary>
		/// Opens the translated query on the second DDI and checks for cancellation once the call
		/// returns. An empty result releases all query state through abortIntegration and returns
		/// false. Otherwise firstDataRunning makes getData, nextData, getFieldCount and describe
		/// forward to that DDI.
		/// </summary>
		private bool execute(string sql)
		{
			var ddiResultForSelect = getIDdiForFinalSelectExecution();
			var iRet = ddiResultForSelect.FirstData(sql);

			throwCancelledIfNeeded();

			if (!iRet)
			{
				abortIntegration();
				return false;
			}

			throwCancelledIfNeeded();

			m.firstDataRunning = true;

			return true;
		}

		#region DEFAULT SCHEMA

		private string getDelimitedUserDefaultSchema()
		{
			return ZalviRo.Data.Helper.AddDelimiter(getUserDefaultSchema(), '"');
		}

		/// <summary>
		/// Looked up once per instance and cached. abortIntegration drops the connection but keeps
		/// this value, so later queries skip the lookup.
		/// </summary>
		private string getUserDefaultSchema()
		{
			if (null == m.currentDefaultSchema)
			{
				var cnxU = getCnxForExportAndCleanup();
				m.currentDefaultSchema = ZalviRo.Data.SqlServer.Helper.GetUserDefaultSchema(cnxU, g_CNDWEBSERVICES_DB);
			}

			return m.currentDefaultSchema;
		}


		/// <summary>
		/// Opens a connection with Windows integrated security to the SERVERNAME entry of
		/// ddisql.ini, in the section named by the config's SqlServerDDI value; a missing entry
		/// gives an empty server name. firstData calls abortIntegration first, and that closes and
		/// clears the connection, so each query reopens it when it needs one.
		/// </summary>
		private System.Data.Common.DbConnection getCnxForExportAndCleanup()
		{
			if (null != m.cnxForExportAndCleanup)
			{
				return m.cnxForExportAndCleanup;
			}

			var sqlServerDDI = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni("ddisql.ini");
			var serverName = sqlServerDDI.GetProfileString(m.config.SqlServerDDI, "SERVERNAME", string.Empty);

			var cnx = new SqlConnection(string.Format("server={0}; Integrated Security=true", serverName));
			cnx.Open();

			m.cnxForExportAndCleanup = cnx;

			return cnx;
		}

		/// <summary>
		/// Reuses the cached COM DDI unless GetInfo with code 13 returns false; if that probe
		/// throws, the cached object is still reused. Otherwise a new one is created from its
		/// ProgID, connected to the configuration named by SqlServerDDI with an empty user and
		/// password, and set to quiet mode.
		/// </summary>
		private DDIXLib.IDdi getIDdiForFinalSelectExecution()
		{
			if (null != m.iDdiForFinalSelectExecution)
			{
				var iDdiConnected = m.iDdiForFinalSelectExecution;
				var b = true;
				try
				{
					b = (bool)iDdiConnected.GetInfo(13, 0);
				}
				catch (Exception)
				{
				}

				if (b)
				{
					return iDdiConnected;
				}
			}

			var type = Type.GetTypeFromProgID("DdiX.DdiX.1");
			var iDdiX = (DDIXLib.IDdi)Activator.CreateInstance(type);
			iDdiX.Connect(
				m.config.SqlServerDDI,
				string.Empty,
				string.Empty
			);
			iDdiX.SetQuietMode(true);

			m.iDdiForFinalSelectExecution = iDdiX;

			return iDdiX;
		}

		#endregion



		/// <summary>
		/// Throws a plain Exception with the message Cancelled; firstData's catch logs it and
		/// rethrows it.
		/// </summary>
		private void throwCancelledIfNeeded()
		{
			if (m.cancelQuery)
			{
				throw new System.Exception("Cancelled");
			}
		}

		/// <summary>
		/// Subscribed only while firstData runs execute. The message box appears only when ShowMdx
		/// is on and the session is interactive.
		/// </summary>
		private void mdxEvent(string mdx)
		{
			if (m.config.ShowMdx && Environment.UserInteractive)
			{
				MessageBox.Show(mdx);
			}
		}
		#endregion
	}
}
