/*
 * Implements a COM-visible DDI data source over SAP. connect builds an R3 connection and catalog
 * browsers from a saved configuration, getTables and getColumns answer catalog browsing, and
 * firstData starts a query. getData, nextData and getFieldCount then choose their source in order:
 * an active ReadTable reader, then the final-select DDI while firstDataRunning is set, then the
 * base class's column or table reader. Per-instance state sits in the nested Members object.
 * Another instance can cancel a running query through info code 45, using the id map and a session
 * kill.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using ZalviRo.dordelix.Diagnostics;
using ZalviRo.dordelix.Strings;
using ZalviRo.Core.Exceptions;

using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.d7fc32.Wrapper;

namespace ZalviRo.Sap.Client.Data.Ddi.IDdi
{
	[ComVisible(true),
		Guid("952C87F8-F151-4c64-B9B0-2529DA8E93B1"),
		ComDefaultInterface(typeof(DDIXLib.IDdi))]
	public partial class DdiX : DdiXImplHelper, DDIXLib.IDdi, IR3connectionProvider, ZalviRo.D7Sql.Arguments.Execute.Export.IExecutorHelper, IDisposable
	{
		/// <summary>
		/// Checked in firstData; a certificate without SAP rights makes every query fail before any
		/// work is done.
		/// </summary>
		private D7Certificates certificates = new D7Certificates();

		/// <summary>
		/// Database name used both in the export path prefix and for the default schema lookup.
		/// </summary>
		private const string g_CNDWEBSERVICES_DB = "ZalviRoWebServices";

		private string g_LogFile;

		private dordelix.Diagnostics.FileLogger fileLogger;

		/// <summary>
		/// Holds all connection, configuration and per-query state; the constructor creates it, so
		/// it is never null afterwards.
		/// </summary>
		private Members m;


		/// <summary>
		/// Creates the log folder (CreateDirectory does nothing if it already exists), registers
		/// the instance in the id map and opens the file logger. m.config stays null until connect
		/// or the Config overload sets it.
		/// </summary>
		public DdiX()
		{
			// %commonappdata%\ZalviRo\RENRINO\SAPLOG
			var rootFolder = new Configuration.Common.SettingsFolders().GetZalviRoProgramDataFolder();
			var folder = System.IO.Path.Combine(rootFolder, "RENRINO", "SAPLOG");
			System.IO.Directory.CreateDirectory(folder);
			g_LogFile = System.IO.Path.Combine(folder, "ZalviRo.Sap.Client.Data.IDdi.LOG");
			m = new Members(this);
			m.myID = addThisInMap();
			fileLogger = new dordelix.Diagnostics.FileLogger(g_LogFile);
		}

		/// <summary>
		/// Runs the parameterless constructor first, then builds level definitions and catalog
		/// browsers from the given config without connecting.
		/// </summary>
		public DdiX(Config config)
			:
			this()
		{
			m.config = config;
			m.InitLevelsDefinitions(this, m.config.Options);
		}

		/// <summary>
		/// When true, connect skips loading the persisted query group list into the catalog cache.
		/// </summary>
		public bool DisableQueryGroupsCache { get; set; }

		#region Functions redefinition

		/// <summary>
		/// Lists the non-hidden tables under a path. If the first segment, with its double-quote
		/// delimiters removed, equals Queries! in any letter case, it is rewritten to the delimited
		/// Queries level and the remaining segments are kept after a dot.
		/// </summary>
		protected override System.Data.DataTable getTables(String path)
		{
			reconnectIfNeeded();

			var tables = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();

			var splitted = ZalviRo.Data.Helper.SplitPath(path);
			var noDel = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitted, '"');
			if (1 <= noDel.Length 
				&&
				0 == string.Compare(noDel[0].Trim(), "Queries!", true)
			)
			{
				if (1 < splitted.Length)
				{
					path = ZalviRo.Data.Helper.BuildPath(splitted, 1, splitted.Length - 1);
					path = ZalviRo.Data.Helper.AddDelimiter("Queries") + "." + path;
				}
				else
				{
					path = ZalviRo.Data.Helper.AddDelimiter("Queries");
				}

				// Note: we clear the query group list cache because
				// it is the only browsed directory that would need a forced cache reload.
				//
				ClearQueryGroupListCache();
			}

			foreach (var t in m.tablesBrowser.GetTables(path))
			{
				if (t.Hidden)
				{
					continue;
				}

				tables.Rows.Add(new Object[] { t.Path, t.Comment });
			}

			return tables;
		}

		/// <summary>
		/// A path whose catalog level cannot be found yields an empty column table instead of an
		/// error; other data errors propagate.
		/// </summary>
		protected override System.Data.DataTable getColumns(String path)
		{
			reconnectIfNeeded();

			System.Data.DataTable columns = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();

			ZalviRo.Data.Catalog.Generic.IOneTableDefinition oTable;
			try
			{
				oTable = m.tablesBrowser.DefinitionsCache.GetTableDefinition(path, m.tablesBrowser);
			}
			catch (ZalviRo.Data.ZalviRoDataException e)
			{
				if (ZalviRo.Data.ZalviRoDataExceptionEnum.CatalogGenericLevelNotFound == e.Type)
				{
					return columns;
				}
				throw;
			}

			foreach (var c in m.columnsBrowser.GetColumns(oTable))
			{
				// The DDI type code is stored twice, once as a byte and once as an int, and the
				// SqlDbType name is also stored twice. Dec is parsed from its text and falls back
				// to 0.
				var ddiDataType = (int)ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(c.DataType, false);
				var byteDdiDataType = (byte)ddiDataType;

				var dataTypeName = c.DataType.ToString();

				short nDec = 0;
				Int16.TryParse(c.Dec.ToString(), out nDec);

				columns.Rows.Add(new Object[] { 
												  byteDdiDataType,
												  c.Len,
												  nDec,
												  c.Path,
												  c.Comment,
												  dataTypeName,
												  ddiDataType,
												  dataTypeName,
											  });
			}

			return columns;
		}

		/// <summary>
		/// Opens the configuration editor through late-bound COM. An unregistered ProgID raises
		/// COMException, and the method returns null in every case.
		/// </summary>
		protected override System.Object editConfiguration(String configurationName, IntPtr hwnd, System.Object extra)
		{
			var tMyXlsDdiConfiguration = Type.GetTypeFromProgID("ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
			if (null == tMyXlsDdiConfiguration)
			{
				throw new System.Runtime.InteropServices.COMException("Progid not found: ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
			}

			IDdiConfigurationDefinitionLib.IDdiConfiguration ddiConfiguration = (IDdiConfigurationDefinitionLib.IDdiConfiguration)Activator.CreateInstance(tMyXlsDdiConfiguration);
			ddiConfiguration.EditConfiguration(configurationName, hwnd, extra);

			return null;
		}

		/// <summary>
		/// Does nothing before the first connect. Afterwards, if the saved configuration no longer
		/// matches the loaded one or Disconnect has freed the connection, it closes the old
		/// connection (ignoring errors), forces a config reload and reconnects with the stored user
		/// and password.
		/// </summary>
		private void reconnectIfNeeded()
		{
			if (null == m.configurationName)
			{
				return;
			}

			if (!m.config.MatchesSavedConfig(m.configurationName) || null == m.conn)
			{
				if (null != m.conn)
				{
					try
					{
						m.conn.Close();
					}
					catch (Exception)
					{
					}
				}

				// Clearing config is what makes loadConfig build a fresh one.
				m.config = null;
				loadConfig();

				connect(m.configurationName, m.user, m.pass);
			}
		}

		/// <summary>
		/// Builds the config and level definitions only when config is null.
		/// </summary>
		private void loadConfig()
		{
			if (null == m.config)
			{
				m.config = new Config(m.configurationName);
				m.InitLevelsDefinitions(this, m.config.Options);
			}
		}

		/// <summary>
		/// Releases what the last query held, in this order: the ReadTable reader, the final-select
		/// DDI's integration, the temp tables, then the export connection. Errors in the later
		/// steps are ignored. A Stop failure, however, propagates after readerHlp is cleared, so
		/// the steps after it do not run. With nothing open, the method only resets the flags and
		/// calls GC.Collect.
		/// </summary>
		protected override void abortIntegration()
		{
			if (null != m.readerHlp)
			{
				m.reader = null;
				m.schema = null;

				try
				{
					m.readerHlp.Stop();
				}
				catch (Exception)
				{
					throw;
				}
				finally
				{
					m.readerHlp = null;
				}
			}

			m.firstDataStep = FirstDataSteps.Zero;

			// The COM DDI object itself is kept, so getIDdiForFinalSelectExecution can reuse it
			// for the next query.
			if (null != m.iDdiForFinalSelectExecution)
			{
				try
				{
					m.iDdiForFinalSelectExecution.AbortIntegration();
				}
				catch (Exception)
				{
				}
			}

			m.firstDataRunning = false;

			if (null != m.tempTablesHolderList)
			{
				foreach (var holderAndCleaner in m.tempTablesHolderList)
				{
					try
					{
						holderAndCleaner.Dispose();
					}
					catch (Exception)
					{
					}
				}
				m.tempTablesHolderList.Clear();
			}

			if (null != m.cnxForExportAndCleanup)
			{
				try
				{
					m.cnxForExportAndCleanup.Close();
					m.cnxForExportAndCleanup.Dispose();
				}
				catch (Exception)
				{
				}
			}

			m.tempTablesHolderList = null;
			m.cnxForExportAndCleanup = null;

			GC.Collect();
		}

		/// <summary>
		/// Only the ReadTable path supplies a schema here; the SQL path raises
		/// NotSupportedException.
		/// </summary>
		protected override System.Data.DataTable buildCurrentSelectSchema()
		{
			if (null != m.reader)
			{
				return readTableBuildCurrentSelectSchema();
			}

			throw new NotSupportedException();
		}

		/// <summary>
		/// Thread-pool callback that runs the item whose Event myTID waits on.
		/// </summary>
		private void doBackgroundWorkManual(System.Object state)
		{
			var itemQueue = (ZalviRo.Sap.Client.Data.system.GetTIDThreadQueueItem)state;
			itemQueue.DoAction();
		}

		/// <summary>
		/// Stores the credentials (user trimmed, null turned into empty), loads the config if
		/// needed and opens the R3 connection. A background item with its own connection provider
		/// is queued on the thread pool. The new connection's trace output goes to the log file at
		/// the configured levels, the browsers are rebuilt, connected is set, and caches are loaded
		/// last.
		/// </summary>
		protected override void connect(String ConfigurationName, String User, String Password)
		{
			registerComponentsIfRequired();

			using (new ZalviRo.dordelix.Globalization.SetResetCultureInfo())
			{
				m.configurationName = ConfigurationName;
				m.user = User.EmptyIfNull().Trim();
				m.pass = Password.EmptyIfNull();

				loadConfig();

				m.conn = m.config.CreateR3ConnectionFromConfig(m.user, m.pass);

				m.getTIDThreadQueueItem = new system.GetTIDThreadQueueItem(
					this
					,
					new R3connectionProvider(
						m.configurationName,
						 m.config,
						 m.user,
						 m.pass
					)
					,
					true
				);
				System.Threading.ThreadPool.QueueUserWorkItem(
					new System.Threading.WaitCallback(doBackgroundWorkManual),
					m.getTIDThreadQueueItem
				);

				var traceHelper = m.conn.TraceHelper;
				// Each connect attaches the logger handler to the trace helper of the new
				// connection.
				traceHelper.OnWriteLine += fileLogger.WriteLine;
				traceHelper.SetMainLevelEnumType(typeof(Trace.TraceMainLevelEnum));
				traceHelper.SetSubLevelEnumType(Trace.TraceMainLevelEnum.Cubes, typeof(Trace.TraceCubeSubLevelEnum));
				traceHelper.EnableLevels(m.config.ZalviRoSapClientDataTraceMainLevel);
				traceHelper.EnableSubLevels(Trace.TraceMainLevelEnum.Cubes, m.config.ZalviRoSapClientDataTraceCubeLevel);

				m.CreateNewCatalogBrowsers();

				m.connected = true;

				InitializeCaches();
			}
		}

		private void InitializeCaches()
		{
			if (DisableQueryGroupsCache)
			{
				return;
			}
			InitializeQueryGroupsCache();
		}

		/// <summary>
		/// Runs only when both the in-memory and the persistent query group cache options are on.
		/// The persistent file is keyed by the configuration name plus either $Global$ or the user.
		/// When the file for * exists, its list is stored in the connection's catalog cache under
		/// the * key and the empty key, the same two keys ClearQueryGroupListCache resets.
		/// </summary>
		private void InitializeQueryGroupsCache()
		{
			var options = m.config.Options;
			if (
				options.HasFlag(
					Catalog.OptionsEnum.CacheQueryGroupsList
				)
				&&
				options.HasFlag(
					Catalog.OptionsEnum.PersistentCacheQueryGroupsList
				)
			)
			{
				Catalog.Caching.Serialization.PersistentCacheHelper pch;
				if (m.config.GlobalArea)
				{
					pch = new Catalog.Caching.Serialization.PersistentCacheHelper(
						m.configurationName,
						Catalog.OptionsEnum.CacheQueryGroupsList,
						"$Global$"
					);
				}
				else
				{
					pch = new Catalog.Caching.Serialization.PersistentCacheHelper(
						m.configurationName,
						Catalog.OptionsEnum.CacheQueryGroupsList,
						m.user
					);
				}

				if (System.IO.File.Exists(pch.BuildCacheFilePath("*", false)))
				{
					// Reading from persistent cache into memory
					var tList = pch.ReadCache("*").ToITablesList();
					var r3c = GetR3connection();

					var cqlh1 = new Catalog.Caching.Helper<ZalviRo.Data.Catalog.Generic.ITablesList>(
						r3c.CatalogCache,
						options,
						"*"
					);
					cqlh1.SetData(tList, Catalog.OptionsEnum.CacheQueryGroupsList);

					var cqlh2 = new Catalog.Caching.Helper<ZalviRo.Data.Catalog.Generic.ITablesList>(
						r3c.CatalogCache,
						options,
						string.Empty
					);
					cqlh2.SetData(tList, Catalog.OptionsEnum.CacheQueryGroupsList);
				}
			}
		}

		/// <summary>
		/// Sets both keys to null, so the next browse of the Queries level finds no cached list.
		/// </summary>
		private void ClearQueryGroupListCache()
		{
			var r3c = GetR3connection();
			var options = m.config.Options;

			var cqlh1 = new Catalog.Caching.Helper<ZalviRo.Data.Catalog.Generic.ITablesList>(
				r3c.CatalogCache,
				options,
				"*"
			);
			cqlh1.SetData(null, Catalog.OptionsEnum.CacheQueryGroupsList);

			var cqlh2 = new Catalog.Caching.Helper<ZalviRo.Data.Catalog.Generic.ITablesList>(
				r3c.CatalogCache,
				options,
				string.Empty
			);
			cqlh2.SetData(null, Catalog.OptionsEnum.CacheQueryGroupsList);
		}

		/// <summary>
		/// Also frees the R3 connection, so the next reconnectIfNeeded opens a new one.
		/// </summary>
		protected override void disconnect()
		{
			m.Disconnect();
		}

		protected override int execDirect(String SQL)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Starts a query: it releases the previous state, checks the connection, then tries the
		/// text as ReadTable XML, where an XmlException means plain SQL. For SQL, the statement is
		/// parsed and its parameters extracted, and the extraction runs on SAP into temp tables.
		/// Column and path references are then rewritten to those tables, and the result is
		/// translated and opened on the final-select DDI. steps records each stage reached, so the
		/// failure log shows where the query stopped.
		/// </summary>
		protected override Boolean firstData(String SQL)
		{
			string translatedSQL = null;
			string steps = string.Empty;

			try
			{
				steps += "abortIntegration()";
				abortIntegration();


				steps += Environment.NewLine + "reconnectIfNeeded()";
				reconnectIfNeeded();

				steps += Environment.NewLine + "certificates.IsSAP()";
				if (!certificates.IsSAP())
				{
					throw new System.Exception("This DataSource (SAP) is not supported with the current certificate. Please contact your Distributor.");
				}

				try
				{
					steps += Environment.NewLine + "readTableFirstData()";

					return readTableFirstData(SQL);
				}
				catch (System.Xml.XmlException)
				{
					// not a valid xml, not a problem, maybe it is just plain SQL
					;
				}
				catch (System.Exception xe)
				{
					throw xe;
				}


				steps += Environment.NewLine + "parseSql()";
				var cellSelect = parseSql(SQL);

				steps += Environment.NewLine + "extractParameters()";
				var mapLevel2FieldsAndCriterias = extractParameters(ref cellSelect);

				// firstDataStep marks the SAP phase and is reset in finally whatever the outcome.
				m.firstDataStep = FirstDataSteps.RunningOnSap;

				ZalviRo.D7Sql.Arguments.Paths.MapLevelTree2PathMaps mapLevelTree2PathMaps;

				ZalviRo.D7Sql.Arguments.Execute.IMapLevelInSqlToTablesFieldsAndCriterias mapLevelInSqlToTablesFieldsAndCriterias;
				try
				{
					// The MDX handler is attached only while execute runs and is removed in
					// finally.
					Diagnostics.MDXEvent += new Diagnostics.MDXEventDelegate(mdxEvent);
					steps += Environment.NewLine + "execute()";
					mapLevelInSqlToTablesFieldsAndCriterias = execute(mapLevel2FieldsAndCriterias, out mapLevelTree2PathMaps, out m.tempTablesHolderList);
				}
				catch (ERPConnect.ERPException erpe)
				{
					// These two ERPConnect messages are treated as an empty selection, so
					// firstData returns false instead of failing.
					if ("Axis 1 has no rows" == erpe.Message)
					{
						return false;
					}

					if ("No data could be selected" == erpe.Message)
					{
						return false;
					}
					throw;
				}
				finally
				{
					m.firstDataStep = FirstDataSteps.Zero;
					Diagnostics.MDXEvent -= new Diagnostics.MDXEventDelegate(mdxEvent);
				}

				var colReplacer = new ZalviRo.D7Sql.Arguments.Execute.Columns.Replacer(mapLevelInSqlToTablesFieldsAndCriterias);

				steps += Environment.NewLine + "colReplacer.Browse()";
				cellSelect = colReplacer.Browse(cellSelect);

				// The path prefix given to the replacer is the export database followed by the
				// quoted default schema.
				var pathReplacer = new ZalviRo.D7Sql.Arguments.Paths.PathReplacer(
							new Sap.Client.Data.D7Sql.IArgumentsHelperImpl(),
							mapLevelTree2PathMaps,
							ZalviRo.Data.Helper.BuildPath(g_CNDWEBSERVICES_DB, getDelimitedUserDefaultSchema(), '.')
						);

				steps += Environment.NewLine + "replacer.Browse()";
				cellSelect = pathReplacer.Browse(cellSelect);

				steps += Environment.NewLine + "translateSQL()";
				translatedSQL = translateSQL(cellSelect);

				m.firstDataStep = FirstDataSteps.ExecutingFinalQuery;
				try
				{
					steps += Environment.NewLine + "execute2()";
					return execute(translatedSQL);
				}
				finally
				{
					m.firstDataStep = FirstDataSteps.Zero;
				}
			}
			catch (Exception e)
			{
				// Builds two variants of the error text: the first goes to the debugger output,
				// and the second, from GetMessage(true, true), goes to the log file. Both append
				// the configuration name, steps, SQL and translated SQL, and the exception is then
				// rethrown unchanged.
				var s = e.GetMessage(true);
				s +=
					Environment.NewLine + "Source:" + m.configurationName +
					Environment.NewLine + "STEPS:" + Environment.NewLine + steps +
					Environment.NewLine + "SQL:" + Environment.NewLine + (SQL ?? "(null)") +
					Environment.NewLine + "translatedSQL:" + Environment.NewLine + (translatedSQL ?? "(null)");

				ZalviRo.Core.Win32.Kernel.OutputDebugString(s);

				s = e.GetMessage(true, true);
				s +=
					Environment.NewLine + "Source:" + m.configurationName +
					Environment.NewLine + "STEPS:" + Environment.NewLine + steps +
					Environment.NewLine + "SQL:" + Environment.NewLine + (SQL ?? "(null)") +
					Environment.NewLine + "translatedSQL:" + Environment.NewLine + (translatedSQL ?? "(null)");
				fileLogger.WriteLine(s);

				throw;
			}
		}

		protected override string describe(
			short nField,
			out int Type,
			out int Len,
			out short Dec,
			out int Null
		)
		{
			// Forwards to the final-select DDI while its query runs; otherwise the base class
			// answers.
			if (m.firstDataRunning)
			{
				return m.iDdiForFinalSelectExecution.Describe(
					nField,
					out Type,
					out Len,
					out Dec,
					out Null
				);
			}

			return base.describe(nField, out Type, out Len, out Dec, out Null);
		}

		protected override bool getConnected()
		{
			return m.connected;
		}

		protected override ZalviRo.Data.Ddi.Common.DdiConnectionInfos getConnectionInfos()
		{
			// Paths take 2 to 100 levels, each separated by a dot, with the double quote as
			// delimiter. Each parser form is built from the previous one by dropping its trailing
			// don't-care token, then adding a point (except at the first level), an identifier and
			// a don't-care. Form 1 is therefore ID, DONT_CARE and form 2 is ID, POINT, ID,
			// DONT_CARE.
			var cnxInfos = new ZalviRo.Data.Ddi.Common.DdiConnectionInfos();

			cnxInfos.DDIId = ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds.Sap;

			cnxInfos.MinLevel = 2;
			cnxInfos.MaxLevel = 100;

			cnxInfos.Separators = new char[cnxInfos.MaxLevel];
			for (int i = 0; i < cnxInfos.MaxLevel; i++)
			{
				cnxInfos.Separators[i] = '.';
			}

			cnxInfos.ParserRules.Delimiters = new char[] { '\"' };

			cnxInfos.ParserRules.Forms = new List<ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm>();

			cnxInfos.ParserRules.FormsLevel = new List<int>();

			ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm oneForm;

			var initial = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm()
			{
				ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE
			};
			oneForm = initial;
			for (int i = 0; i < cnxInfos.MaxLevel; i++)
			{
				cnxInfos.ParserRules.FormsLevel.Add(i + 1);

				var item = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm(oneForm);
				item.RemoveAt(item.Count - 1);
				if (i != 0)
				{
					item.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);
				}
				item.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);
				item.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);

				cnxInfos.ParserRules.Forms.Add(item);

				oneForm = item;
			}

			cnxInfos.Capabilities.set_ops &= ~ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.SET_OP_NUM_CAST;
			cnxInfos.Capabilities.set_ops |= ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.SET_OP_NUM_CAST_MODE_DATE_NO_FORMAT_LIKE;

			cnxInfos.DateLikeNum = true;

			return cnxInfos;
		}

		protected override String getData(Int16 Index)
		{
			if (null != m.reader)
			{
				return readTableGetData(Index);
			}

			string g_data = null;

			if (m.firstDataRunning)
			{
				g_data = m.iDdiForFinalSelectExecution.GetData(Index);
			}

			if (base.hasColumnsOrTableDataReader())
			{
				g_data = base.getColumnOrTableData(Index);
			}

			if (g_data == "\u0001")
			{
				return null;
			}

			return g_data;
		}

		protected override DateTime? getDataAsDateTime(int index)
		{
			string data;

			if (null != m.reader)
			{
				data = readTableGetData((short)index);
			}
			else
			{
				data = getData((short)index);
			}

			if (null == data || "\u0001" == data)
			{
				return null;
			}

			return ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(data);
		}

		protected override Int16 getFieldCount()
		{
			// Checks its sources in the same order as getData.
			if (null != m.reader)
			{
				return readTableGetFieldCount();
			}

			if (m.firstDataRunning)
			{
				return m.iDdiForFinalSelectExecution.GetFieldCount();
			}

			return base.getFieldCount();
		}

		protected override Object getInfo(Int16 Info, UInt32 dwReserved)
		{
			// Code 45 returns the SAP session TID and this instance's map id, separated by a tab,
			// which is the form setInfo 45 parses. Reading myTID blocks until the background item
			// queued in connect signals. Code 46 returns the configuration name, user and password
			// followed by two empty fields, all tab-separated.
			switch (Info)
			{
				case 45:
					return string.Format(
						"{0}\t{1}",
						m.myTID,
						m.myID
					);

				case 46:
					return string.Format(
						"{0}\t{1}\t{2}\t{3}\t{4}",
						m.config.ConfigurationName,
						m.user,
						m.pass,
						string.Empty,
						string.Empty
					);

				default:
					return base.getInfo(Info, dwReserved);
			}
		}

		protected override void setInfo(Int16 Info, System.Object data)
		{
			// Code 45 takes the TID and id text from getInfo 45, possibly from another instance,
			// and sets cancelQuery on that instance. Once per connection it also kills the
			// target's SAP session through this instance's connection. A target that has already
			// been collected is left alone, and all other codes are ignored.
			switch (Info)
			{
				case 45:
					var values = ((string)data).Split('\t');
					var myID = long.Parse(values[1]);

					DdiX dtDdiX;
					lock (mapId2DdiX)
					{
						if (!mapId2DdiX[myID].TryGetTarget(out dtDdiX))
						{
							dtDdiX = null;
						}
					}
					if (null == dtDdiX)
					{
						break;
					}

					lock (dtDdiX)
					{
						dtDdiX.m.cancelQuery = true;
					}

					// We can only connect to the same cnx
					// -> We can only kill the other thread once.
					//
					if (!dtDdiX.m.connTriedToCancel)
					{
						// The conn setter resets this flag whenever the target gets a new
						// connection.
						dtDdiX.m.connTriedToCancel = true;
						var tid = int.Parse(values[0]);
						Sap.Client.Data.system.Helper.KillSession(m.conn, tid);
					}
					break;
			}
		}

		protected override string getSourceFunctionsBaseFileName()
		{
			return "FctSAP";
		}

		/// <summary>
		/// Falls back to the built-in FCT.D7SQL text when the base lookup throws.
		/// </summary>
		protected override string getSourceFunctions()
		{
			// NOTE: we need a valid path to use our wrappers
			try
			{
				return base.getSourceFunctions();
			}
			catch (Exception)
			{
				return FCT.D7SQL;
			}
		}

		protected override string getTablesQuery(string path)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The ReadTable path only advances its reader. On the other paths, cancellation is checked
		/// before each forwarded row, and the end of the rows calls abortIntegration to release
		/// everything. Calling this method with no query open throws.
		/// </summary>
		protected override bool nextData()
		{
			if (null != m.reader)
			{
				return m.reader.Read();
			}

			bool bNext = false;
			if (m.firstDataRunning)
			{
				throwCancelledIfNeeded();
				bNext = m.iDdiForFinalSelectExecution.NextData();
			}
			else if (base.hasColumnsOrTableDataReader())
			{
				bNext = base.nextColumnOrTable();
			}
			else
			{
				throw new Exception("no query running");
			}

			if (!bNext)
			{
				abortIntegration();
			}

			return bNext;
		}

		protected override void setQuietMode(bool bQuietMode)
		{
			m.quietMode = bQuietMode;
		}

		protected override string[] splitPath(string path)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region Members
		/// <summary>
		/// Holds per-instance state and acts as the data environment for the extraction code; its
		/// Dispose only disconnects.
		/// </summary>
		private class Members : IDisposable, Extract.IDataEnv
		{
			/// <summary>
			/// options is a by-value copy, so the added ShowCubes, ShowMdxVirtualTable and
			/// GlobalArea flags affect only these level definitions. The definitions are built with
			/// this object as their data environment, and the browsers are then recreated.
			/// </summary>
			public void InitLevelsDefinitions(IR3connectionProvider r3ConnectionProvider, Client.Data.Catalog.OptionsEnum options)
			{
				if (config.ShowCubes)
				{
					options |= Client.Data.Catalog.OptionsEnum.ShowCubes;
				}

				if (config.ShowMdxVirtualTable)
				{
					options |= Client.Data.Catalog.OptionsEnum.ShowMdxVirtualTable;
				}

				if (config.GlobalArea)
				{
					options |= Client.Data.Catalog.OptionsEnum.GlobalArea;
				}

				levelsDefinitions = new Client.Data.Catalog.LevelsDefinitions(
					null,
					r3ConnectionProvider,
					options,
					config.RFCList,
					this
				);

				CreateNewCatalogBrowsers();
			}

			public void CreateNewCatalogBrowsers()
			{
				tablesBrowser = new ZalviRo.Data.Catalog.Generic.ArtificialLevel.TablesBrowser<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImpl>(
					levelsDefinitions
				);
				columnsBrowser = new ZalviRo.Data.Catalog.Generic.ArtificialLevel.ColumnsBrowser<ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImpl>(
					levelsDefinitions
				);
			}

			/// <summary>
			/// Close errors are ignored, and connected is cleared only when a connection existed.
			/// </summary>
			public void Disconnect(bool freeCnx)
			{
				if (null != conn)
				{
					try
					{
						conn.Close();
					}
					catch (Exception)
					{
					}

					if (freeCnx)
					{
						// NOTE:
						// This operation is important. It will cause the next connection to be created afresh.
						// If you do not do this, some thing will produce blocks (tested
						// on 5 machines).

						conn = null;
					}

					connected = false;
				}
			}

			public void Disconnect()
			{
				Disconnect(true);
			}

			#region Dispose
			private void dispose(bool disposing)
			{
				Disconnect();
			}

			public virtual void Dispose()
			{
				dispose(true);
			}

			public Cubes.Extract.IDataEnv CubesIDataEnv
			{
				get
				{
					return new Cubes.Extract.IDataEnvImpl();
				}
			}

			public Queries.Extract.IDataEnv QueriesIDataEnv
			{
				get
				{
					return new Queries.Extract.IDataEnvImpl(config.GlobalArea);
				}
			}

			/// <summary>
			/// Builds a new environment on each call around the executor current at that moment,
			/// read under the lock the cancelQuery setter uses.
			/// </summary>
			public Rfc.Extract.IDataEnv RfcsIDataEnv
			{
				get
				{
					lock (this)
					{
						return new Rfc.Extract.IDataEnvImpl(currentQueryExecutor);
					}
				}
			}

			#endregion

			#region properties
			public long myID;

			/// <summary>
			/// Blocks until the background item queued in connect signals its event.
			/// </summary>
			public int myTID
			{
				get
				{
					getTIDThreadQueueItem.Event.WaitOne();
					return getTIDThreadQueueItem.TID;
				}
			}

			public system.GetTIDThreadQueueItem getTIDThreadQueueItem;


			public Extract.Executor currentQueryExecutor;

			public ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions levelsDefinitions;
			public ZalviRo.Data.Catalog.Generic.ITablesBrowser tablesBrowser;
			public ZalviRo.Data.Catalog.Generic.IColumnsBrowser columnsBrowser;

			public bool quietMode;

			public string configurationName;
			public Config config;

			public string user;
			public string pass;

			/// <summary>
			/// Declared volatile so that throwCancelledIfNeeded sees a cancel set from another
			/// thread through setInfo without taking a lock.
			/// </summary>
			private volatile bool _cancelQuery;

			/// <summary>
			/// Setting it also passes the value to the running executor, if there is one, so an
			/// extraction in progress sees the cancel.
			/// </summary>
			public bool cancelQuery
			{
				get
				{
					return _cancelQuery;
				}
				set
				{
					_cancelQuery = value;
					lock (this)
					{
						if (null != currentQueryExecutor)
						{
							currentQueryExecutor.Cancel = value;
						}
					}
				}
			}

			R3connection _conn;

			public bool connTriedToCancel;

			/// <summary>
			/// Assigning a connection resets connTriedToCancel, which allows setInfo one session
			/// kill per connection.
			/// </summary>
			public R3connection conn
			{
				get
				{
					return _conn;
				}

				set
				{
					connTriedToCancel = false;
					_conn = value;
				}
			}

			public bool connected;

			public System.Data.Common.DbConnection cnxForExportAndCleanup;

			public string currentDefaultSchema;

			public Members(IR3connectionProvider r3ConnectionProvider)
			{
			}

			public DDIXLib.IDdi iDdiForFinalSelectExecution;
			/// <summary>
			/// Set by execute(string) once the final query opens and cleared by abortIntegration;
			/// it decides whether the data calls forward to iDdiForFinalSelectExecution.
			/// </summary>
			public bool firstDataRunning;

			public FirstDataSteps firstDataStep;
			public System.Collections.Generic.IList<ZalviRo.Data.TempTablesHolderAndCleaner> tempTablesHolderList;

			/// <summary>
			/// State for the ReadTable path: a non-null reader marks that path active, and getData,
			/// nextData, getFieldCount and buildCurrentSelectSchema check it before anything else.
			/// </summary>
			public Sap.ERPconnect.Tables.ReadTableAsync readerHlp;
			public System.Data.Common.DbDataReader reader;

			public System.Data.DataTable schema;
			/// <summary>
			/// One converter per reader column, filled by readTableGetSchemaTable or set to
			/// pass-through on the schema-only route.
			/// </summary>
			public Func<object, object>[] convertFunctions;
			#endregion
		}
		#endregion

		/// <summary>
		/// Phase marker for firstData: RunningOnSap during the extraction, ExecutingFinalQuery
		/// while the translated query opens, and Zero otherwise.
		/// </summary>
		private enum FirstDataSteps
		{
			Zero = 0,
			RunningOnSap,
			ExecutingFinalQuery
		}
	}
}
