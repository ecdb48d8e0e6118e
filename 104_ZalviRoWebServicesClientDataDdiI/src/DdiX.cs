/*
 * Exposes the methods of SOAP web services as tables that a SQL SELECT can query, through the
 * DDIXLib.IDdi COM interface. connect loads the service descriptions, the method map, the caching
 * policies and a table view, and the metadata calls read from these. firstData parses the query
 * and groups its tables and equality criteria by web method. It invokes each method once or reuses
 * a cached result, exports results and parameters into temp SQL Server tables, rewrites the query
 * onto them and runs it through a second IDdi instance. describe, getFieldCount, getData and
 * nextData then read that instance's cursor until abortIntegration tears it and the temp tables
 * down. Per-connection state lives in one Members object, which disconnect replaces.
 */
#region USING

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Services.Protocols;

using ZalviRo;
using ZalviRo.Data;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.Data.Objects;
using ZalviRo.D7Sql.Wrapper;
using ZalviRo.SqlCells.Wrapper;
using ZalviRo.Web.Services.Client;
using ZalviRo.Web.Services.Client.Data.D7Sql.Parameters;
using ZalviRo.Web.Services.Client.Data.D7Sql.Paths;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.ExportToDb;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;
using ZalviRo.Web.Services.Client.Invoke;
using ZalviRo.Web.Services.Protocols;
using ZalviRo.Web.Services.Protocols.Amazon;
using ZalviRo.Web.Services.Protocols.wsse.UsernameToken.PasswordText;
using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Environment;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;

using DDI = DDIXLib.DDI_DataTypes;

#endregion

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi {
	/// <summary>
	/// The fixed Guid is the COM class id that clients create this driver by, and
	/// ComDefaultInterface makes IDdi the interface COM clients get by default.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true), System.Runtime.InteropServices.Guid("6E465121-A720-420b-8E67-42AB8B068A94"),
	System.Runtime.InteropServices.ComDefaultInterface(typeof(DDIXLib.IDdi))]
	public class DdiX: DdiXImplHelper, DDIXLib.IDdi {
		#region members

		/// <summary>
		/// Database that holds the exported temp tables; the rewritten query addresses them as this
		/// database plus the user's delimited default schema.
		/// </summary>
		private const string g_CNDWEBSERVICES_DB = "ZalviRoWebServices";
		/// <summary>
		/// Schema prefix handed to TempTablesHolderAndCleaner, joined in firstData with the
		/// delimited default schema of the export login.
		/// </summary>
		private const string g_EXPORTPREFIX = "ZalviRoWebServices.";
		/// <summary>
		/// Holds all connection and query state, so disconnect can reset everything by swapping in
		/// a fresh instance.
		/// </summary>
		private Members m = new Members();
		/// <summary>
		/// Checked at the start of every firstData; a query throws before any work when
		/// IsWebServices returns false.
		/// </summary>
		private ZalviRo.d7fc32.Wrapper.D7Certificates certificates = new ZalviRo.d7fc32.Wrapper.D7Certificates();

		#endregion

		#region constructors

		// needed for com instantiation
		public DdiX() {
		}

		/// <summary>
		/// Lets a caller hand in a ready Config; loadConfig only builds one from the configuration
		/// name while m.config is still null.
		/// </summary>
		public DdiX(Config config) {
			m.config = config;
		}

		#endregion

		#region overrides

		/// <summary>
		/// Tears down a running query in three independent steps: abort the inner driver, dispose
		/// the temp-table holder, close the export connection. Each step swallows its own errors so
		/// a failure in one does not stop the others. firstData calls this first, so a new query
		/// never inherits the previous one's cursor or tables.
		/// </summary>
		protected override void abortIntegration() {
			if(m.iDdiForFinalSelectExecution!=null) {
				try {
					m.iDdiForFinalSelectExecution.AbortIntegration();
					// Cleared only when AbortIntegration succeeds, so after a failed abort
					// describe, getFieldCount and getData still route to the inner driver.
					m.firstDataRunning = false;
				}
				catch(Exception) {
					// NA
				}
			}
			if(m.tempTablesHolder!=null) {
				try {
					m.tempTablesHolder.Dispose();
					m.tempTablesHolder = null;
				}
				catch(Exception) {
					// NA
				}
			}
			if(m.cnxForExportAndCleanup!=null) {
				try {
					m.cnxForExportAndCleanup.Close();
					m.cnxForExportAndCleanup.Dispose();
				}
				catch(Exception) {
					// NA
				}
			}
			// Cleared again outside the try blocks so a failed Dispose or Close still leaves no
			// stale reference; the next getCnxForExportAndCleanup then opens a fresh connection.
			// The inner driver itself is kept for reuse.
			m.tempTablesHolder = null;
			m.cnxForExportAndCleanup = null;
			GC.Collect();
		}

		/// <summary>
		/// Stores the login, loads config and service descriptions, then picks comment providers
		/// and the table view. The login is kept so reconnectIfNeeded can replay this call with the
		/// same credentials when the saved configuration changes.
		/// </summary>
		protected override void connect(string ConfigurationName, string User, string Password) {
			m.configurationName = ConfigurationName;
			m.user = User;
			m.pass = Password;
			loadServiceDescription();
			// Only SapMode uses comment providers that query the first service's URL, each of
			// which can still be switched off by its Disable flag; otherwise the Impl providers
			// are used for both tables and columns.
			if(m.config.SapMode) {
				if(m.config.SapClientId!=string.Empty) {
					m.sd0.GetServiceObj(null);
					string url = m.sd0.Url;
					// With SapClientId 100, a URL without '?' gets "?sap-client=100" appended and
					// a URL that already has a query string gets "&sap-client=100".
					string setToAdd = "sap-client="+m.config.SapClientId;
					if(url.Contains('?')) {
						url += "&";
					}
					else {
						url += "?";
					}
					url += setToAdd;
					m.sd0.Url = url;
				}
				ICommentsProvidersHelper commentsProvidersHelper = new CommentsProvidersHelper(m.sd0.Url, new IInvokeHelpersImpl(this));
				// tables
				if(!m.config.DisableTablesComment) {
					m.iTablesCommentProvider = new TablesCommentProvider(m.config, commentsProvidersHelper);
				}
				else {
					m.iTablesCommentProvider = new ITablesCommentProviderImpl();
				}
				// columns
				if(!m.config.DisableColumnsComment) {
					m.iColumnsCommentProvider = new ColumnsCommentProvider(m.config, commentsProvidersHelper, m.iTablesCommentProvider);
				}
				else {
					m.iColumnsCommentProvider = new IColumnsCommentProviderImpl();
				}
			}
			else {
				m.iTablesCommentProvider = new ITablesCommentProviderImpl();
				m.iColumnsCommentProvider = new IColumnsCommentProviderImpl();
			}
			foreach(OneServiceDescription sd in m.serviceDescriptions) {
				if(m.config.CredentialsType==CredentialsTypeEnum.wsse_UsernameTokenPasswordText) {
					// the WebServiceProxy we are dealing with
					object proxy = sd.GetServiceObj(null);
					System.Web.Services.Protocols.SoapHttpClientProtocol p = proxy as System.Web.Services.Protocols.SoapHttpClientProtocol;
					if(p!=null) {
						// the Type of object containing the WebMethod we want to invoke
						Type wsProxyRuntimeType = sd.GetServiceType(null);
						// the Type of the object built from wsdl
						Type wsProxyDesignTimeType = sd.ServiceType;
					}
				}
				// Every loaded service gets the configured timeout, not only sd0.
				sd.Timeout = m.config.Timeout;
			}

			// SQL 2005 DataSet support takes precedence over SapMode. Both of those views look at
			// sd0 alone, while the default view spans all loaded service descriptions.
			if(m.config.EnableSQL2005DataSetSupport) {
				m.viewOneServiceDescriptionAsTables = new ViewOneServiceDescriptionAsTablesWithSQL2005Support(
					m.sd0,
					new IInvokeHelpersImpl(this)
				);
			}
			else if(m.config.SapMode) {
				m.viewOneServiceDescriptionAsTables = new ViewOneServiceDescriptionAsTablesWithSapSpecificBehavior(m.sd0) {
					RemoveTableInSapParameters = m.config.RemoveTableInSapParameters
				};
			}
			else {
				m.viewOneServiceDescriptionAsTables = new ViewMultipleServiceDescriptionsAsTables(
					m.serviceDescriptions.ToList<IOneServiceDescription>()
				);
			}
			// Copied after construction so these options apply to whichever view was chosen above.
			m.viewOneServiceDescriptionAsTables.ShowAllParameterTables = m.config.ShowAllParameterTables;
			m.viewOneServiceDescriptionAsTables.ShowOutputTableAlways = m.config.ShowOutputTableAlways;
			m.viewOneServiceDescriptionAsTables.EnableArtificialFieldForArray = m.config.EnableArtificialFieldForArray;
			// Set only once every step above has succeeded.
			m.connected = true;
		}

		/// <summary>
		/// Replacing Members drops config, services, result cache and query state in one step;
		/// getConnected then returns false and reconnectIfNeeded does nothing until connect runs
		/// again.
		/// </summary>
		protected override void disconnect() {
			m = new Members();
		}

		/// <summary>
		/// Within each level of the parsed query, every referenced web method gets its parameters
		/// built from the WHERE equalities. It is then invoked or served from cache, and its result
		/// and parameter objects are exported to temp tables. The select is then rewritten onto
		/// those tables and run by the inner IDdi. Returns false, after cleanup, when that inner
		/// FirstData fails.
		/// </summary>
		protected override bool firstData(string SQL) {
			abortIntegration();

			// Checked before any reconnect or SQL work, so an unsupported certificate fails before
			// anything is opened.
			if(!certificates.IsWebServices()) {
				string s = "This DataSource (Web Services) is not supported with the current certificate. Please contact your Distributor.";
				throw new Exception(s);
			}
			reconnectIfNeeded();
			// The culture set by SetResetCultureInfo holds for parsing, invocation, export and
			// translation, and is undone when the block exits, including on exceptions.
			using(new ZalviRo.dordelix.Globalization.SetResetCultureInfo()) {
				// Holds the current method's return value; it is reassigned for each method and
				// read only within the same iteration.
				var valueToSelect0 = null as object;
				// Temp tables go in a schema named from the prefix plus the login's default
				// schema, for example ZalviRoWebServices."dbo".
				string exportSchemaName = g_EXPORTPREFIX + getDelimitedUserDefaultSchema();
				// The holder collects the names of every temp table exported for this query;
				// abortIntegration disposes it. KeepTempTables sets CleanupDisabled on it.
				m.tempTablesHolder = new ExportToDb.TempTablesHolderAndCleaner(getCnxForExportAndCleanup(), exportSchemaName);
				m.tempTablesHolder.CleanupDisabled = m.config.KeepTempTables;
				if(m.config.ShowSQL)
					System.Windows.Forms.MessageBox.Show("initial:\r\n"+SQL);
				CellHolder selectCell;
				// parseSQL also hands back the first SELECT with parameter references extracted;
				// that cell is what PathReplacer rewrites after all methods have run.
				Dictionary<string, ZalviRo.Web.Services.Client.Data.D7Sql.Parameters.TableFieldsAndCriterias> mapLevel2FieldsAndCriterias = parseSQL(SQL, out selectCell);
				OneParameterContainer[] lastParametersUsed = null;
				MapLevelTree2PathMaps mapLevel2PathMap = new MapLevelTree2PathMaps();
				foreach(KeyValuePair<string, ZalviRo.Web.Services.Client.Data.D7Sql.Parameters.TableFieldsAndCriterias> pair in mapLevel2FieldsAndCriterias) {
					string level = pair.Key;
					ZalviRo.Web.Services.Client.Data.D7Sql.Parameters.TableFieldsAndCriterias tableFieldsAndCriterias = pair.Value;
					// One entry per method named in this level, holding the result tables and
					// parameter tables it must produce and the equalities that feed its
					// parameters.
					Dictionary<NeededTablesAndCritsByMethodKey, NeededTablesAndCriterias> tablesByMethodToInvoke = GetNeededTablesAndBuildOneEqualCriteriaListByMethodToInvoke(tableFieldsAndCriterias);
					PathMaps dic = new PathMaps();
					foreach(KeyValuePair<NeededTablesAndCritsByMethodKey, NeededTablesAndCriterias> pair2 in tablesByMethodToInvoke) {
						// Becomes the cache key: one line per parameter with its JSON text (or MD5
						// when not serializable), or "<null>" when there are no parameters. It
						// stays "" when Go returns null.
						string additionalStringForParameters = "";
						bool returnValueWasUseCache = false;
						string methodName = pair2.Key.MethodName;
						OneMethodInfoXO pto = getMethod(methodName);
						List<OneEqualCriteria> eqCrits = pair2.Value.Criterias;

						MapIndexAndPath2Node mpn2 = Helper.CreateMapIndexAndPath2NodeFromMethod(pto);
						MapPath2Node mpnp = MapPath2Node.CreateFromMapIndexAndPath2Node(mpn2);
						// Criteria that fill user and password parameters from the login are
						// prepended, so the final order is password criteria, then user criteria,
						// then the query's own equalities.
						List<OneEqualCriteria> moreEqualCrits = m.config.UserParameterAutoUpdateInfos.GetCriterias(mpnp, m.user, m.pass);
						List<OneEqualCriteria> morePasswordEqualCrits = m.config.PasswordParameterAutoUpdateInfos.GetCriterias(mpnp, m.user, m.pass);
						eqCrits.InsertRange(0, moreEqualCrits);
						eqCrits.InsertRange(0, morePasswordEqualCrits);
						PrepareHelper prepareHelper = new PrepareHelper(pto, mpnp, eqCrits, getJSON2ObjectConverters(pto));
						PrepareHelper.Options options = PrepareHelper.Options.Default;
						if(m.config.AutomaticEmptyArrays) {
							options |= PrepareHelper.Options.CreateEmptyArrayForRootParameters;
						}
						if(m.config.IgnoreErrorWhenCreatingEmptyArrays) {
							options |= PrepareHelper.Options.IgnoreErrorsWhenCreatingEmptyArrayForRootParameters;
						}
						// Go builds the argument values from the criteria; the same array is
						// passed to InvokeMethod and used to build the cache key and the parameter
						// tables.
						lastParametersUsed = prepareHelper.Go(options);
						if(lastParametersUsed!=null) {
							StringBuilder keysBuilding = new StringBuilder();
							foreach(OneParameterContainer param in lastParametersUsed) {
								try {
									keysBuilding.Append(Helper.GetValueAsJson(param.ParameterRootNode.Value));
								}
								catch(System.Runtime.Serialization.InvalidDataContractException) {
									// A value the JSON serializer rejects with
									// InvalidDataContractException is keyed by GetValueAsMD5
									// instead, so every parameter still contributes a line.
									keysBuilding.Append(Helper.GetValueAsMD5(param.ParameterRootNode.Value));
								}
								keysBuilding.Append("\r\n");
							}
							additionalStringForParameters = keysBuilding.ToString();
							if(""==additionalStringForParameters) {
								additionalStringForParameters = "<null>";
							}
						}
						// One cache per method name. A hit also replaces lastParametersUsed, so
						// the exported parameter tables describe the cached call and not the
						// freshly built arguments.
						global::Microsoft.Practices.EnterpriseLibrary.Caching.ICacheManager cache = m.resultsCache.GetCache(pto.Name);
						ParametersAndReturnValueHolder rv = cache[additionalStringForParameters] as ParametersAndReturnValueHolder;
						if(rv!=null) {
							returnValueWasUseCache = true;
							lastParametersUsed = rv.Parameters;
							valueToSelect0 = rv.ReturnValue;
						}
						else {
							ICredentials credentials = getCredentials();
							IUpdateUnknownSoapHeaders iusd = getIUpdateUnknownSoapHeaders(pto);
							int tries;
							// tries is zeroed before inspecting an error and restored to
							// oldTries-1 only when SapR3Mode is on and the inner WebException
							// carries HTTP 400. Such a call is therefore attempted at most twice,
							// and every other failure ends the loop by rethrowing.
							for(tries = 2;tries>0;) {
								try {
									valueToSelect0 = pto.InvokeMethod(lastParametersUsed, new IInvokeHelpersImpl(this));
									tries = 0;
								}
								catch(Exception e) {
									int oldTries = tries;
									tries = 0;
									if(e is System.Reflection.TargetInvocationException) {
										if(e.InnerException!=null) {
											if(m.config.SapR3Mode && e.InnerException is System.Net.WebException) {
												System.Net.WebException we = (System.Net.WebException)e.InnerException;
												if(we.Response is System.Net.HttpWebResponse) {
													System.Net.HttpWebResponse re = (System.Net.HttpWebResponse)we.Response;
													if(re.StatusCode==System.Net.HttpStatusCode.BadRequest) {
														tries = oldTries-1;
													}
												}
											}
											if(tries<=0) {
												if(e.InnerException!=null) {
													// Rethrows the inner exception so the caller sees
													// the service's own error instead of the
													// TargetInvocationException from the reflective
													// call.
													throw e.InnerException;
												}
												throw;
											}
										}
									}
									if(tries<=0) {
										throw;
									}
								}
							}
							// In SapMode a BAPI return structure in the result or in a parameter
							// can turn a successful call into an exception.
							if(m.config.SapMode) {
								SearchAndManageBAPIRET(valueToSelect0, lastParametersUsed);
							}
							// exception from returned type
							if(valueToSelect0!=null) {
								// A DataSet result is left as it is; only an object[] result is
								// scanned for messages.
								if(valueToSelect0.GetType()==typeof(DataSet)) {
								}
								else if(valueToSelect0.GetType()==typeof(object[])) {
									object[] array = (object[])valueToSelect0;
									foreach(object item in array) {
										if(item is System.Data.DataSet) {
											continue;
										}
										// A returned array may carry SqlMessage objects. The first
										// one above severity 10 that has a Message property is
										// raised as an exception; informational ones are skipped.
										if(item.GetType().Name.Contains("SqlMessage")) {
											Type type = item.GetType();
											PropertyInfo[] pis = type.GetProperties();
											int index = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pis, "Class");
											if(index>=0) {
												PropertyInfo pic = pis[index];
												// With Class 16 the item's Message is thrown; with
												// Class 10 the item is skipped. An item without a
												// Class property is thrown as soon as it has a
												// Message.
												int errClass = (int)pic.GetValue(item, null);
												if(errClass <= 10) {
													continue;	// informational message, severity 10 or lower
												}
											}
											index = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pis, "Message");
											if(index>=0) {
												PropertyInfo pim = pis[index];
												string message = (string)pim.GetValue(item, null);
												throw new Exception(message);
											}
										}
									}
								}
							}
						}
						// Only fresh results are stored, and only when GetExpiration returns an
						// expiration for the method; with null the result is not cached.
						if(!returnValueWasUseCache) {
							global::Microsoft.Practices.EnterpriseLibrary.Caching.ICacheItemExpiration exp = m.resultsCache.GetExpiration(methodName);
							if(exp!=null) {
								cache.Add(
									additionalStringForParameters,
									new ParametersAndReturnValueHolder() {
										Parameters = lastParametersUsed,
										ReturnValue = valueToSelect0
									},
									global::Microsoft.Practices.EnterpriseLibrary.Caching.CacheItemPriority.Normal,
									null,
									exp
								);
							}
						}
						Dictionary<string, int> neededTables = pair2.Value.NeededTables;
						Dictionary<string, int> neededParamTables = pair2.Value.NeededParamTables;
						// traitement de l'object retourné
						DataSet valueDataSet = null;
						// With SQL 2005 support a DataSet or object[] result is used directly. Any
						// other result comes back as null and falls through to the generic
						// object-to-DataSet conversion.
						if(m.config.EnableSQL2005DataSetSupport) {
							valueDataSet = generateValueDataSetFromSQL2005ReturnValue(pto, valueToSelect0);
						}
						if(valueDataSet==null) {
							valueDataSet = generateValueDataSet(pto, valueToSelect0, neededTables);
						}
						DataSet parametersDataSet = generateParametersDataSet(pto, pto.Name, lastParametersUsed, neededParamTables);
						// The key is the literal "id_" plus the local time to the millisecond plus
						// "_" and the thread id; it is handed to the exporter for the temp tables
						// of this call.
						string key2 = DateTime.Now.ToString(@"\i\d_yyyy_MM_dd_HH_mm_ss_fff_")+AppDomain.GetCurrentThreadId().ToString();
						ExportWebMethodDataToDatabase exportWebMethodDataToDatabase = new ExportWebMethodDataToDatabase(
							m.config.TryKeepInitialNamesInTempTables, key2, getCnxForExportAndCleanup(), exportSchemaName, m.config.DontUseBulkCopy
						);
						// MaxRowsByTableInSQLServer caps the rows exported per table.
						exportWebMethodDataToDatabase.MaxExportedRows = m.config.MaxRowsByTableInSQLServer;
						exportWebMethodDataToDatabase.Go(parametersDataSet, neededParamTables, valueDataSet, neededTables);
						PathMaps renameInfos = exportWebMethodDataToDatabase.RenameInfos;
						// Registered right after export so these tables are tracked by the holder
						// even if a later method in the query fails.
						m.tempTablesHolder.AddRange(renameInfos.MapDatabaseName2RealName.Keys.ToList());
						// Collects the database-name mappings of every method in this level;
						// PathReplacer looks them up level by level.
						dic.Merge(renameInfos);
					}
					mapLevel2PathMap[level] = dic;
				}
				// Table paths in the select are rewritten to the exported temp tables under
				// ZalviRoWebServices.<schema>, level by level.
				PathReplacer pathReplacer = new PathReplacer(mapLevel2PathMap, ZalviRo.Data.Helper.BuildPath(g_CNDWEBSERVICES_DB, getDelimitedUserDefaultSchema(), '.'));
				selectCell = pathReplacer.Browse(selectCell);
				// The inner driver is connected to the SqlServerDDI configuration in quiet mode
				// and reused across queries while it reports being connected.
				DDIXLib.IDdi iddi = getIDdiForFinalSelectExecution();
				if(m.config.ShowSQL)
					System.Windows.Forms.MessageBox.Show("converted:\r\n"+selectCell);
				Translator translator = new Translator();
				var correctSQL = translator.Translate(selectCell+";", iddi);
				if(m.config.ShowSQL)
					System.Windows.Forms.MessageBox.Show("translated:\r\n"+correctSQL);
				// On failure everything is torn down and firstDataRunning stays false, so later
				// getData or nextData calls do not reach the inner cursor.
				if(!iddi.FirstData(correctSQL)) {
					abortIntegration();
					return false;
				}
			}
			// From here on describe, getFieldCount, getData and nextData go to the inner driver.
			m.firstDataRunning = true;
			return true;
		}

		/// <summary>
		/// Before a query runs, field descriptions come from the base class.
		/// </summary>
		protected override string describe(short nField, out int Type, out int Len, out short Dec, out int Null) {
			if(m.firstDataRunning)
				return m.iDdiForFinalSelectExecution.Describe(nField, out Type, out Len, out Dec, out Null);
			else
				return base.describe(nField, out Type, out Len, out Dec, out Null);
		}

		protected override bool getConnected() {
			return m.connected;
		}

		/// <summary>
		/// Declares path levels 1 to 100, each separated by '.', with '"' as the identifier
		/// delimiter.
		/// </summary>
		protected override DdiConnectionInfos getConnectionInfos() {
			DdiConnectionInfos res = new DdiConnectionInfos();
			res.DDIId = DdiConnectionInfos.DdiIds.fctWebServices;
			res.MinLevel = 1;
			res.MaxLevel = 100;
			res.Separators = new char[res.MaxLevel];
			for(int i = 0;i<res.MaxLevel;i++) {
				res.Separators[i] = '.';
			}
			// parser info
			res.ParserRules.Delimiters = new char[] {
				'\"'
			};
			res.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
			res.ParserRules.FormsLevel = new List<int>();
			DdiSmallParserRules.OneForm referenceParserInfos = new DdiSmallParserRules.OneForm() { 
				DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE
			};

			// Each level's form extends the previous one by replacing its trailing DONT_CARE.
			// Level 1 is ID, DONT_CARE and level 2 is ID, POINT, ID, DONT_CARE, so level n has n
			// IDs joined by n-1 POINTs.
			for(int i = 0;i<res.MaxLevel;i++) {
				res.ParserRules.FormsLevel.Add(i+1);
				DdiSmallParserRules.OneForm level = new DdiSmallParserRules.OneForm(referenceParserInfos);
				level.RemoveAt(level.Count-1);
				if(0!=i) {
					level.Insert(level.Count, DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);
				}
				level.Insert(level.Count, DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);
				level.Insert(level.Count, DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);
				res.ParserRules.Forms.Add(level);
				referenceParserInfos = level;
			}
			// parser info done

			res.Capabilities.set_ops &= ~ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.stop_on_error;
			res.Capabilities.set_ops |= ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.mssql7_auto_convert_date_to_varchar;
			res.DateLikeNum = true;
			return res;
		}

		/// <summary>
		/// While a query runs the inner driver supplies the value, but when
		/// hasColumnsOrTableDataReader is true its value overrides it.
		/// </summary>
		protected override string getData(short Index) {
			string res = null;
			if(m.firstDataRunning)
				res = m.iDdiForFinalSelectExecution.GetData(Index);
			if(hasColumnsOrTableDataReader()) {
				res = getColumnOrTableData(Index);
			}
			// A value of "\x1" is returned as null, which getDataAsDateTime then also reports as
			// null.
			if("\x1"==res) {
				return null;
			}
			return res;
		}

		/// <summary>
		/// Parses the DDI standard date text; null data stays null.
		/// </summary>
		protected override System.Nullable<DateTime> getDataAsDateTime(int index) {
			string str = getData((short)index);
			if(str==null)
				return null;
			return ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(str);
		}

		protected override short getFieldCount() {
			if(m.firstDataRunning)
				return m.iDdiForFinalSelectExecution.GetFieldCount();
			else
				return base.getFieldCount();
		}

		/// <summary>
		/// Reports SapMode as sap_mode unless LieAboutSapModeInGetInfo hides it; every other info
		/// is answered by the base class.
		/// </summary>
		protected override object getInfo(short Info, uint dwReserved) {
			switch(Info) {
			case (short)DdiConnectionInfos.Misc.sap_mode:
				return m.config.SapMode&&!m.config.LieAboutSapModeInGetInfo;
			}
			return base.getInfo(Info, dwReserved);
		}

		protected override string getSourceFunctionsBaseFileName() {
			return "FctWebServices";
		}

		/// <summary>
		/// If the base class throws while loading the functions definitions, FCT.SqlClient is
		/// returned instead.
		/// </summary>
		protected override string getSourceFunctions() {
			try {
				return base.getSourceFunctions();
			}
			catch(Exception) {
				return FCT.SqlClient;
			}
		}

		/// <summary>
		/// When the cursor is exhausted (false), abortIntegration runs at once, releasing temp
		/// tables and the export connection. Calling this with neither a query nor a metadata
		/// reader throws.
		/// </summary>
		protected override bool nextData() {
			bool res = false;
			if(m.firstDataRunning) {
				res = m.iDdiForFinalSelectExecution.NextData();
			}
			else if(hasColumnsOrTableDataReader()) {
				res = nextColumnOrTable();
			}
			else
				throw new Exception("no query running");
			if(!res)
				abortIntegration();
			return res;
		}

		protected override void setQuietMode(bool bQuietMode) {
			m.quietMode = bQuietMode;
		}

		/// <summary>
		/// Uses the same '.' separator and '"' delimiter as every RemoveDelimitersFromPath call in
		/// this class, so split and unsplit paths stay consistent.
		/// </summary>
		protected override string[] splitPath(string path) {
			return ZalviRo.Data.Helper.SplitPath(path, '.', '\"');
		}

		// Web methods are only read: nothing else runs, getTables and describe are this driver's own.
		protected override int execDirect(string SQL) {
			throw new System.NotSupportedException("Web Services: only SELECT statements are run");
		}

		protected override string getTablesQuery(string path) {
			throw new System.NotSupportedException();
		}

		protected override DataTable buildCurrentSelectSchema() {
			throw new System.NotSupportedException();
		}

		#region Meta Data

		/// <summary>
		/// Public listing hides unused id columns unless ShowAllIdColumns is set.
		/// </summary>
		protected override DataTable getColumns(string path) {
			return internalGetColumns(path, false);
		}

		protected override DataTable getTables(string path) {
			reconnectIfNeeded();
			DataTable res = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
			path = path.Trim();
			// An empty mask lists the same as "*".
			if(""==path) {
				path = "*";
			}
			// we can have an extra <output>
			int nameLevel = getTableNameLevel(path);
			string[] pathSplitted = splitPath(path);
			// Only the first wildcard part lowers the level, and only by one; the loop stops
			// there. Levels other than 0 and 1 return an empty table.
			for(int level = 0;level<pathSplitted.Count();level++) {
				if(ZalviRo.Data.Ddi.Common.Helper.ContainsWildCards(pathSplitted[level])) {
					nameLevel--;
					break;
				}
			}
			// As in the other drivers, a mask's wildcard level counts from 0: "*" (or "") lists the
			// methods, "Method.*" the tables of a method.
			switch(nameLevel) {
			case 0: {
				foreach(KeyValuePair<string, IOneMethodInfo> pair in m.mapMethods) {
					res.Rows.Add(pair.Key, pair.Value.Documentation);
				}
				break;
			}
			case 1: {
				string noDelimiterPath = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '\"');
				List<ObjectToDatasetGeneratedInfos.OneTableAndOneComment> list = m.viewOneServiceDescriptionAsTables.GetTables(noDelimiterPath);
				foreach(ObjectToDatasetGeneratedInfos.OneTableAndOneComment item in list) {
					res.Rows.Add(item.Name, item.Comments);
				}
				break;
			}
			}
			// Comments are applied after the rows are built, so the provider sees the final list.
			m.iTablesCommentProvider.UpdateTablesComment(res);
			return res;
		}
		#endregion

		/// <summary>
		/// Creates the configuration UI by ProgID at run time and lets it edit the named
		/// configuration; the method always returns null.
		/// </summary>
		protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra) {
			Type configType = Type.GetTypeFromProgID("ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
			if(null==configType)
				throw new COMException("Progid not found: ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
			object oConfig = Activator.CreateInstance(configType);
			IDdiConfigurationDefinitionLib.IDdiConfiguration iDdiConfironfiguration =
				   (IDdiConfigurationDefinitionLib.IDdiConfiguration)oConfig;
			iDdiConfironfiguration.EditConfiguration(configurationName, hwnd, extra);
			return null;
		}

		/// <summary>
		/// Expects exactly two table paths separated by a tab character; any other count throws.
		/// </summary>
		protected override void setTablesForGetRelations(string twoTables) {
			m.twoTablesForGetRelations = twoTables.Split('\x9');
			if(2!=m.twoTablesForGetRelations.Count())
				throw new ArgumentException("Expecting 2 tables");
		}

		/// <summary>
		/// Returns "parentColumn\tchildColumn", or "" when no link is found. In SapMode two level-3
		/// tables are joined on IdColumn both sides unless they are the same table, compared
		/// case-insensitively. Otherwise the second column of one table must equal BuildIdName of
		/// the other table's path: if columns1's second column is BuildIdName(table0), the result
		/// is IdColumn tab that name.
		/// </summary>
		protected override string getRelationsForTwoTables() {
			string table0 = m.twoTablesForGetRelations[0];
			string table1 = m.twoTablesForGetRelations[1];
			int nameLevel0 = getTableNameLevel(table0);
			int nameLevel1 = getTableNameLevel(table1);
			string table0NoDelimiter = ZalviRo.Data.Helper.RemoveDelimitersFromPath(table0, '.', '\"');
			string table1NoDelimiter = ZalviRo.Data.Helper.RemoveDelimitersFromPath(table1, '.', '\"');
			if(m.config.SapMode&&3==nameLevel0&&3==nameLevel1) {
				if(table0NoDelimiter.ToLower()==table1NoDelimiter.ToLower())
					return "";
				else
					return ZalviRo.Data.Helper.IdColumn+"\t"+ZalviRo.Data.Helper.IdColumn;
			}
			// Id columns are forced visible here so the second-column check below can see them;
			// fewer than two columns on either side means there is no link.
			DataTable columns0 = internalGetColumns(table0, true);
			if(columns0.Rows.Count<2)
				return "";
			DataTable columns1 = internalGetColumns(table1, true);
			if(columns1.Rows.Count<2)
				return "";
			string colName0IdName = ZalviRo.Data.Helper.BuildIdName(table0NoDelimiter);
			if(colName0IdName==ZalviRo.Data.Helper.RemoveDelimiter(columns1.Rows[1]["name"].ToString(), '\"'))
				return ZalviRo.Data.Helper.IdColumn+"\t"+colName0IdName;
			string colName1IdName = ZalviRo.Data.Helper.BuildIdName(table1NoDelimiter);
			if(colName1IdName==ZalviRo.Data.Helper.RemoveDelimiter(columns0.Rows[1]["name"].ToString(), '\"'))
				return colName1IdName+"\t"+ZalviRo.Data.Helper.IdColumn;
			return "";
		}

		#endregion

		#region local funcs
		/// <summary>
		/// Does nothing before the first connect. When the saved configuration no longer matches,
		/// config, cache and method map are nulled so connect rebuilds them from the new settings
		/// with the stored login.
		/// </summary>
		private void reconnectIfNeeded() {
			if(null==m.configurationName)
				return;
			if(!m.config.MatchesSavedConfig()) {
					m.config = null;
					m.resultsCache = new MapMethodName2CacheManager();
					m.mapMethods = null;
					connect(m.configurationName, m.user, m.pass);
			}
		}

		private void loadConfig() {
			if(null==m.config) {
				m.config = new Config(m.configurationName);
			}
		}

		/// <summary>
		/// Login credentials split m.user on '\', so "DOM\bob" gives domain DOM and user bob; every
		/// other credentials type uses the configured Windows account.
		/// </summary>
		private void loadServiceDescription() {
			loadConfig();
			m.serviceDescriptions = new List<OneServiceDescription>();
			string user = "";
			string pass = "";
			string domain = null;
			switch(m.config.CredentialsType) {
			default: {
				user = m.config.WindowsUser;
				pass = m.config.WindowsPass;
				domain = m.config.WindowsDomain;
				break;
			}
			case CredentialsTypeEnum.Login: {
				string[] users = m.user.Split('\\');
				if(users.Count()>1) {
					domain = users[0];
					user = users[1];
				}
				else {
					user = m.user;
				}
				pass = m.pass;
				break;
			}
			}

			SoapExtensionsConfigEnum se = ZalviRo.Web.Services.Client.SoapExtensionsConfigEnum.Default;
			SoapExtensionsConfig sec = null;
			// The R3 message rework is enabled only when both SapMode and SapR3Mode are set.
			if(m.config.SapMode)
				if(m.config.SapR3Mode)
					se |= ZalviRo.Web.Services.Client.SoapExtensionsConfigEnum.ReworkSAPR3EnterpriseMessages;
			if(m.config.SoapTraceFile!=string.Empty) {
				se |= ZalviRo.Web.Services.Client.SoapExtensionsConfigEnum.Trace;
				sec = new SoapExtensionsConfig(se) {
					Directory = System.IO.Path.GetDirectoryName(m.config.SoapTraceFile),
					FileName = System.IO.Path.GetFileName(m.config.SoapTraceFile)
				};
			}
			else
				sec = new SoapExtensionsConfig(se);
			string urls = m.config.ServiceURL;
			// ServiceURL may hold several URLs separated by '|'; blanks are skipped and each
			// description contributes only its first service, wsd[0]. Order matters, since sd0 is
			// the first one loaded.
			string[] oneServiceDescSplitted = urls.Split('|');
			foreach(string url in oneServiceDescSplitted) {
				string urlNoSpaces = url.Trim();
				if(string.IsNullOrWhiteSpace(urlNoSpaces)) {
					continue;
				}
				ServicesDescription wsd = null;
				// Up to three attempts, but only SapR3Mode with HTTP 500 retries; any other
				// WebException is rethrown at once, and non-web exceptions are not caught.
				int tries = 3;
				for(;tries>0;) {
					try {
						wsd = ServicesDescription.LoadServiceDescription(
							urlNoSpaces,
							"Soap",
							false,
							new CredentialsInfo() {
								CredentialsType = m.config.CredentialsType,
								WindowsUser = user,
								WindowsPass = pass,
								WindowsDomain = domain
							},
							sec,
							new IGetDefaultArraySizeImpl(m.config),
							m.config.ForceBasicAuthentication ? typeof(ZalviRo.Web.Services.Protocols.SoapHttpClientProtocol).FullName : null
						);
						tries=0;
					}
					catch(WebException e) {
						int oldTries = tries;
						tries = 0;
						if(m.config.SapR3Mode) {
							if(e.Response is HttpWebResponse) {
								HttpWebResponse re = (HttpWebResponse)e.Response;
								if(re.StatusCode==HttpStatusCode.InternalServerError) {
									tries = oldTries-1;
								}
							}
						}
						if(tries<=0) {
							throw;
						}
					}
				}
				m.serviceDescriptions.Add(wsd[0]);
			}
			// updateMapMethods keeps an existing map, which is why reconnectIfNeeded nulls it
			// before reconnecting.
			updateMapMethods();
			updateCachingPolicies();
		}

		/// <summary>
		/// Methods of all services share one map keyed by name; on a duplicate name the service
		/// loaded later wins.
		/// </summary>
		private void updateMapMethods() {
			if(null==m.mapMethods) {
				m.mapMethods = new Dictionary<string, IOneMethodInfo>();
				foreach(OneServiceDescription sd in m.serviceDescriptions) {
					foreach(var item in sd.Methods) {
						m.mapMethods[item.Name] = item;
					}
				}
			}
		}

		/// <summary>
		/// Methods with their own entry in CachingPolicies get specific settings; all others use
		/// DefaultCachingPolicy. The new cache manager drops any previously cached results.
		/// </summary>
		private void updateCachingPolicies() {
			updateMapMethods();
			Dictionary<string, CacheSettings> cachings = new Dictionary<string, CacheSettings>();
			foreach(KeyValuePair<string, IOneMethodInfo> pair in m.mapMethods) {
				if(m.config.CachingPolicies.ContainsKey(pair.Key)) {
					OneMethodCachingPolicy np = m.config.CachingPolicies[pair.Key];
					CacheSettings cs = new CacheSettings(np);
					cachings[pair.Key] = cs;
				}
			}
			CacheSettings defaultCachingPolicy = new CacheSettings(m.config.CachingPolicies.DefaultCachingPolicy);
			m.resultsCache = new MapMethodName2CacheManager(defaultCachingPolicy, cachings);
		}

		/// <summary>
		/// Builds the DDI columns table for a path: the view supplies DataColumns, which are
		/// filtered, mapped to a DDI type with length and decimals, then passed to the column
		/// comment provider. forceShowAllIdColumns, used by getRelationsForTwoTables, turns the id
		/// filtering off.
		/// </summary>
		private DataTable internalGetColumns(string path, bool forceShowAllIdColumns) {
			reconnectIfNeeded();
			DataTable res = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();
			string noDelimiterPath = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '\"');
			// SQL 2005 DataSet support
			List<DataColumn> columnsAsArrayOfDataColumns = manageSQL2005DataSetColumns(path);
			if(null==columnsAsArrayOfDataColumns)
				columnsAsArrayOfDataColumns = m.viewOneServiceDescriptionAsTables.GetColumns(noDelimiterPath);
			// SAP output parameters: filter out the ...Specified columns
			bool filterOutInDataOrOut = false;
			if(m.config.SapMode) {
				string[] pathSplitted = ZalviRo.Data.Helper.SplitPath(path, '.', '\"');
				// Only a three-part path whose middle part is <output>, such as
				// Method.<output>.Table, drops its ...Specified columns; a column named exactly
				// "Specified" is kept.
				if(3==pathSplitted.Length) {
					if("<output>"==ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(pathSplitted[1], '\"')) {
						filterOutInDataOrOut = true;
					}
				}
			}
			string respecifier = "Specified";
			int respecifierLength = respecifier.Length;
			foreach(DataColumn columnInfo in columnsAsArrayOfDataColumns) {
				if(filterOutInDataOrOut) {
					if(columnInfo.ColumnName.EndsWith(respecifier)&&!(columnInfo.ColumnName.Length==respecifierLength)) {
						continue;
					}
				}
				// filtering out the last Id column
				if(!m.config.ShowAllIdColumns&&!forceShowAllIdColumns) {
					if(columnInfo.ColumnName==ZalviRo.Data.Helper.NullIdColumn)
						continue;
					// The id column is hidden when the path has no sub tables, unless it is a
					// SapMode level-3 table whose parent lists at least two tables. For a level-1
					// path it is also hidden when every sub table's second part is <output> or
					// parameters.
					if(columnInfo.ColumnName==ZalviRo.Data.Helper.IdColumn) {
						int tableLevel = getTableNameLevel(path);
						DataTable tables = getTables(path);
						if(tables.Rows.Count>0) {
						}
						else {
							if(m.config.SapMode&&3==tableLevel) {
								string[] pathSplitted = splitPath(path);
								string pathWithoutTable = ZalviRo.Data.Helper.BuildPath(pathSplitted[0], pathSplitted[1], '.');
								var tables2 = getTables(pathWithoutTable);
								if(tables2.Rows.Count<2) {
									continue;
								}
							}
							else {
								continue;
							}
						}
						if(1==tableLevel) {
							var allMethodNames =
							   tables.AsEnumerable().Select(row => new
							   {
								   methodName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(ZalviRo.Data.Helper.SplitPath(row[0].ToString(), '.', '\"')[1], '\"')
							   })
							.Where(row => row.methodName!="<output>" && row.methodName!="parameters");
							int countOfNonOutMethod = allMethodNames.Count();
							if(0==countOfNonOutMethod) {
								continue;
							}
						}
					}
				}
				// end of filtering
				Type systemSqlType = Converter.SystemTypeToSqlType(columnInfo.DataType, typeof(SqlString));
				var extraInfo = IUpdateDataColumnDefaultImpl.GetExtraInfo(columnInfo, true, false);
				DDI ddiDataType = DDI.TYP_UNKNOWN;
				SqlDbType sqlDbType = SqlDbType.VarChar;
				bool isSpecial = false;
				if(null!=extraInfo) {
					TreatStringAsEnum tsae = (TreatStringAsEnum)extraInfo.TreatStringAs;
					if(TreatStringAsEnum.Default!=tsae) {
						isSpecial = true;
						switch(tsae) {
						case TreatStringAsEnum.Date: {
							ddiDataType = DDI.TYP_DATE;
							sqlDbType = SqlDbType.Date;
							break;
						}
						case TreatStringAsEnum.Time: {
							ddiDataType = DDI.TYP_TIME;
							sqlDbType = SqlDbType.Time;
							break;
						}
						default: {
							isSpecial = false;
							break;
						}
						}
					}
				}
				if(isSpecial) {
				}
				else {
					sqlDbType = Converter.SqlTypeToSqlDbType(systemSqlType, SqlDbType.VarChar);
					// Booleans are exposed as varchar, with the length set to 5 in the default
					// branch below.
					if(systemSqlType == typeof(SqlBoolean)) sqlDbType = SqlDbType.VarChar;
					ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
				}

				int TypeInt = (int)ddiDataType;
				byte TypeByte = (byte)TypeInt;
				int Len = 0;
				short Dec = 0;
				switch(ddiDataType) {
				case DDI.TYP_INTEGER:
					Len = 4;
					break;
				case DDI.TYP_SMALLINT:
					Len = 2;
					break;
				case DDI.TYP_FLOAT:
					Len = 8;
					break;
				case DDI.TYP_PACK:
				case DDI.TYP_NUMERIC:
					// TotalDigits 10 with FractionDigits 2 gives Len 10, Dec 2. Without
					// TotalDigits, Len 8000 and Dec 32 exceed 28, so the column falls back to an
					// 8-byte float, as any Len+Dec above 28 does.
					if(extraInfo.TotalDigits>0) {
						Len = extraInfo.TotalDigits;
						if(!(extraInfo.FractionDigits<0))
							Dec = (short)extraInfo.FractionDigits;
						else
							Dec = 0;
					}
					else {
						Len = 8000;
						Dec = 32;
					}
					if(Len+Dec>28) {
						Len = 8;
						Dec = 0;
						ddiDataType = DDI.TYP_FLOAT;
						TypeInt = (int)ddiDataType;
					}
					break;
				default: {
					Len = columnInfo.MaxLength;
					if(systemSqlType == typeof(SqlBoolean)) Len = 5;
					// A negative MaxLength, which DataColumn uses for no limit, takes
					// DefaultVarcharSize.
					if(Len<0)
						Len = m.config.DefaultVarcharSize;
					break;
				}
				}
				string name = columnInfo.ColumnName;
				name = ZalviRo.Data.Helper.AddDelimiter(name, '\"');
				string ddiTypeName = sqlDbType.ToString();
				string comments = "";
				if(columnInfo.ExtendedProperties.ContainsKey("Comments")) {
					comments = (string)columnInfo.ExtendedProperties["Comments"];
				}
				var extra = new ExtendedComments() {
					Comment = name,
					Extra = comments
				}.ToString();
				if(extra.Length>50)
					extra = extra.Substring(0, 50);
				extra = comments;
				// Values are added by position, so their order must match the columns created by
				// CreateDdiColumnsDataTable.
				res.Rows.Add(
					TypeByte,
					Len,
					Dec,
					name,
					extra,
					ddiTypeName,
					TypeInt,
					ddiTypeName
				);
			}
			m.iColumnsCommentProvider.UpdateColumnsComment(res, path);
			return res;
		}

		/// <summary>
		/// Loads the method's details on demand; a name missing from mapMethods throws
		/// KeyNotFoundException.
		/// </summary>
		private OneMethodInfoXO getMethod(string methodName) {
			IOneMethodInfo pto = m.mapMethods[methodName];
			pto.LoadMethodInfo();
			return pto.GetOneMethodInfoXO();
		}

		/// <summary>
		/// Opened once with Windows integrated security and kept in Members until abortIntegration
		/// closes it. The server comes from SqlServerInstance, or else from SERVERNAME in the
		/// SqlServerDDI section of ddisql.ini.
		/// </summary>
		private DbConnection getCnxForExportAndCleanup() {
			if(null!=m.cnxForExportAndCleanup)
				return m.cnxForExportAndCleanup;
			IReadWriteConfig iRwc;
			string serverInstance;
			if(m.config.SqlServerInstance!=string.Empty) {
				serverInstance = m.config.SqlServerInstance;
			}
			else {
				iRwc = new ReadWriteConfigWithIni("ddisql.ini");

				serverInstance = iRwc.GetProfileString(m.config.SqlServerDDI, "SERVERNAME", "");
			}
			string connectionString = string.Format("server={0}; Integrated Security=true", serverInstance);
			SqlConnection res = new SqlConnection(connectionString);
			res.Open();
			m.cnxForExportAndCleanup = res;
			return res;
		}

		private string getDelimitedUserDefaultSchema() {
			return ZalviRo.Data.Helper.AddDelimiter(getUserDefaultSchema(), '\"');
		}

		/// <summary>
		/// Looked up once per Members instance on the export connection and reused afterwards.
		/// </summary>
		private string getUserDefaultSchema() {
			if(null==m.currentDefaultSchema) {
				DbConnection cnForExportAndCleanup = getCnxForExportAndCleanup();
				m.currentDefaultSchema = ZalviRo.Data.SqlServer.Helper.GetUserDefaultSchema(
					cnForExportAndCleanup, g_CNDWEBSERVICES_DB);
			}
			return m.currentDefaultSchema;
		}

		/// <summary>
		/// ParametersExtractor both collects criteria per level and returns the select with
		/// parameter references removed.
		/// </summary>
		private Dictionary<string, TableFieldsAndCriterias> parseSQL(string sql, out CellHolder cellSelect) {
			Parser parser = new Parser();
			cellSelect = parser.GetFirstSelect(sql);
			ParametersExtractor pe = new ParametersExtractor();
			cellSelect = pe.Browse(cellSelect);
			return pe.MapLevel2FieldsAndCriterias;
		}

		/// <summary>
		/// Groups tables and WHERE equalities by their method, the first path part without
		/// delimiters. Extra is always empty, so there is one entry per method. Tables are sorted
		/// into result tables and argument tables, and each equality becomes a OneEqualCriteria
		/// with the left field as Path and the right side as Value.
		/// </summary>
		private Dictionary<NeededTablesAndCritsByMethodKey, NeededTablesAndCriterias> GetNeededTablesAndBuildOneEqualCriteriaListByMethodToInvoke(TableFieldsAndCriterias tableFieldsAndCriterias) {
			Dictionary<NeededTablesAndCritsByMethodKey, NeededTablesAndCriterias> tablesByMethodToInvoke =
				new Dictionary<NeededTablesAndCritsByMethodKey, NeededTablesAndCriterias>(
					NeededTablesAndCritsByMethodKey.EqualityComparer
				);
			foreach(string tableName in tableFieldsAndCriterias.TableNames) {
				if(Helper.IsArgument(tableName+"."))
					continue;
				string[] splittedName = splitPath(tableName);
				string methodNoDelimiter = splittedName[0];
				string methodName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(methodNoDelimiter, '\"');
				string extra = "";
				NeededTablesAndCriterias nt2d;
				NeededTablesAndCritsByMethodKey key = new NeededTablesAndCritsByMethodKey() {
					MethodName = methodName,
					Extra = extra
				};
				if(!tablesByMethodToInvoke.ContainsKey(key)) {
					nt2d = new NeededTablesAndCriterias();
					tablesByMethodToInvoke[key] = nt2d;
				}
				else {
					nt2d = tablesByMethodToInvoke[key];
				}
				string argumentTableName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tableName, '.', '\"');
				if(!Helper.IsArgument(argumentTableName+".")) {
					if(Helper.IsArgumentTable(tableName))
						nt2d.NeededParamTables[argumentTableName] = 1;
					else
						nt2d.NeededTables[argumentTableName] = 1;
				}
			}
			// An equality naming a method not yet seen creates its entry and registers every table
			// of the level into it.
			for(int i = 0;i<tableFieldsAndCriterias.LeftFieldEqualPredicat.Count;i++) {
				var oneTablePrefix = tableFieldsAndCriterias.LeftFieldEqualPredicatPrefix[i];
				string prefix = "";
				if(1==oneTablePrefix.Count)
					prefix = oneTablePrefix[0].ToString();
				string absoluteTable = tableFieldsAndCriterias.LeftFieldEqualPredicatTable[i];
				string[] splittedName = splitPath(absoluteTable);
				string methodNoDelimiter = splittedName[0];
				string methodName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(methodNoDelimiter, '\"');
				string extra = string.Empty;
				List<OneEqualCriteria> eqCrits;
				NeededTablesAndCritsByMethodKey key = new NeededTablesAndCritsByMethodKey() {
					MethodName = methodName,
					Extra = extra
				};
				if(!tablesByMethodToInvoke.ContainsKey(key)) {
					NeededTablesAndCriterias nt2d = new NeededTablesAndCriterias();
					eqCrits = new List<OneEqualCriteria>();
					tablesByMethodToInvoke[key] = nt2d;
					eqCrits = nt2d.Criterias;
					foreach(string absoluteNameToAdd in tableFieldsAndCriterias.TableNames) {
						string argumentMethodName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(absoluteNameToAdd, '.', '\"');
						if(Helper.IsArgument(absoluteNameToAdd+"."))
							nt2d.NeededParamTables[argumentMethodName] = 1;
						else
							nt2d.NeededTables[argumentMethodName] = 1;
					}
				}
				else {
					eqCrits = tablesByMethodToInvoke[key].Criterias;
				}
				string leftFieldEqualPredicat = tableFieldsAndCriterias.LeftFieldEqualPredicat[i];
				string rightFieldEqualPredicat = tableFieldsAndCriterias.RightFieldEqualPredicat[i];
				OneEqualCriteria oneEqual = new OneEqualCriteria() {
					Path = leftFieldEqualPredicat,
					Value = rightFieldEqualPredicat
				};
				eqCrits.Add(oneEqual);
			}
			return tablesByMethodToInvoke;
		}

		/// <summary>
		/// Windows uses the process's default credentials, and WindowsLogin the configured account,
		/// with the domain only when set. Login splits the login on '\' as loadServiceDescription
		/// does and uses basic authentication when ForceBasicAuthentication is on. Other types
		/// yield null.
		/// </summary>
		private ICredentials getCredentials() {
			ICredentials credentials = null;
			switch(m.config.CredentialsType) {
			case CredentialsTypeEnum.Windows: {
				credentials = CredentialCache.DefaultCredentials;
				break;
			}
			case CredentialsTypeEnum.WindowsLogin: {
				if(m.config.WindowsDomain!="")
					credentials = new NetworkCredential(m.config.WindowsUser, m.config.WindowsPass, m.config.WindowsDomain);
				else
					credentials = new NetworkCredential(m.config.WindowsUser, m.config.WindowsPass);
				break;
			}
			case CredentialsTypeEnum.Login: {
				bool useBasic = m.config.ForceBasicAuthentication;
				string[] users = m.user.Split('\\');
				if(users.Count()>1) {
					if(useBasic)
						credentials = new BasicAuthenticationNetworkCredential(users[1], m.pass, users[0]);
					else
						credentials = new NetworkCredential(users[1], m.pass, users[0]);
				}
				else {
					if(useBasic)
						credentials = new BasicAuthenticationNetworkCredential(m.user, m.pass);
					else
						credentials = new NetworkCredential(m.user, m.pass);
				}
				break;
			}
			}
			return credentials;
		}

		/// <summary>
		/// Only Amazon and wsse_UsernameTokenPasswordText credentials get a header updater, built
		/// from the login; every other type returns null.
		/// </summary>
		private IUpdateUnknownSoapHeaders getIUpdateUnknownSoapHeaders(OneMethodInfo omi) {
			IUpdateUnknownSoapHeaders iHeaders = null;
			switch(m.config.CredentialsType) {
			case CredentialsTypeEnum.Amazon: {
				AWSHmacCustomHeadersManager aWSHmacCustomHeadersManager = new AWSHmacCustomHeadersManager(m.user, m.pass, omi.Name);
				iHeaders = aWSHmacCustomHeadersManager;
				break;
			}
			case CredentialsTypeEnum.wsse_UsernameTokenPasswordText: {
				UpdateUnknownSoapHeaders pythiaHeaders = new UpdateUnknownSoapHeaders(m.user, m.pass, "SecurityId");
				iHeaders = pythiaHeaders;
				break;
			}
			}
			return iHeaders;
		}

		/// <summary>
		/// Missing needed tables are added empty, so the export contains every table the query
		/// references even when the value produced none of them.
		/// </summary>
		private DataSet generateValueDataSet(OneMethodInfo omi, object returnValue, Dictionary<string, int> neededTables) {
			ObjectToDataSet ot2ds = new ObjectToDataSet(m.sd0.GetIUpdateDataColumn(omi), omi.Name, omi.ReturnType);
			DataSet res = ot2ds.GenerateDataSet(returnValue);
			ObjectToDatasetGeneratedInfos valueGeneratedInfos = ot2ds.GetGeneratedInfos();
			addNonPresentNeededTables(res, valueGeneratedInfos, neededTables);
			return res;
		}

		/// <summary>
		/// Each parameter becomes its own DataSet named Method.&lt;output&gt;.ParamName. Its tables
		/// are moved into one result set, and missing needed parameter tables are then added from
		/// each parameter's generated infos.
		/// </summary>
		private DataSet generateParametersDataSet(OneMethodInfo omi, string omiName, OneParameterContainer[] parameters, Dictionary<string, int> neededParamTables) {
			var res = new DataSet();
			List<object> paramV = new List<object>();
			List<string> paraNames = new List<string>();
			List<Type> paraTypes = new List<Type>();
			foreach(var param in parameters) {
				paraNames.Add(param.ParamName);
				paramV.Add(param.ParameterRootNode.Value);
				paraTypes.Add(param.ParameterRootNode.ValueType);
			}
			List<ObjectToDatasetGeneratedInfos> paramGenInfos = new List<ObjectToDatasetGeneratedInfos>();
			for(int i = 0;i<paraTypes.Count();i++) {
				string secondName = ObjectToDataSet.BuildName(omiName, "<output>");
				secondName = ObjectToDataSet.BuildName(secondName, paraNames[i]);
				ObjectToDataSet ot2ds = new ObjectToDataSet(m.sd0.GetIUpdateDataColumn(omi), secondName, paraTypes[i]);
				DataSet ds = ot2ds.GenerateDataSet(paramV[i]);
				ds.Relations.Clear();
				ZalviRo.Data.Helper.RemoveAllConstraints(ds);
				ObjectToDatasetGeneratedInfos infos = ot2ds.GetGeneratedInfos();
				paramGenInfos.Add(infos);
				List<DataTable> tableToMove = new List<DataTable>();
				foreach(DataTable t in ds.Tables)
					tableToMove.Add(t);
				// A DataTable can belong to only one DataSet, so the tables are detached here;
				// relations and constraints were removed above so they can be detached.
				ds.Tables.Clear();
				res.Tables.AddRange(tableToMove.ToArray());
			}
			foreach(ObjectToDatasetGeneratedInfos infos in paramGenInfos) {
				addNonPresentNeededTables(res, infos, neededParamTables);
			}
			return res;
		}

		/// <summary>
		/// For each needed table absent from ds, its type is resolved from the path and a reference
		/// DataTable with that name is added; a null map skips the step.
		/// </summary>
		private static void addNonPresentNeededTables(DataSet ds, ObjectToDatasetGeneratedInfos valueGeneratedInfos, Dictionary<string, int> neededTables) {
			if(null==neededTables)
				return;
			foreach(KeyValuePair<string, int> neededTable in neededTables) {
				string noDelimitersTableName = ZalviRo.Data.Helper.RemoveDelimitersFromPath(neededTable.Key, '.', '\"');
				if(!ds.Tables.Contains(noDelimitersTableName)) {
					valueGeneratedInfos.MapTableName2Type.ParsePathAndUpdateMap(noDelimitersTableName, valueGeneratedInfos.TypesInfosHolder);
					Type type = valueGeneratedInfos.MapTableName2Type[noDelimitersTableName];
					DataTable dt = valueGeneratedInfos.MapType2ReferenceDataTable.GetDataTableFromTypeAndTableName(type, noDelimitersTableName);
					dt.TableName = noDelimitersTableName;
					ds.Tables.Add(dt);
				}
			}
		}

		/// <summary>
		/// Reuses the inner driver while GetInfo reports connected, or when that call throws;
		/// otherwise a new one is created and connected.
		/// </summary>
		private DDIXLib.IDdi getIDdiForFinalSelectExecution() {
			if(null==m.iDdiForFinalSelectExecution) {
				System.Type type = System.Type.GetTypeFromProgID("DdiX.DdiX.1");
				DDIXLib.IDdi iddi = (DDIXLib.IDdi)System.Activator.CreateInstance(type);
				iddi.Connect(m.config.SqlServerDDI, "", "");
				iddi.SetQuietMode(true);
				m.iDdiForFinalSelectExecution = iddi;
				return iddi;
			}
			else {
				DDIXLib.IDdi iddi = m.iDdiForFinalSelectExecution;
				bool connected = true;
				try {
					connected = (bool)iddi.GetInfo((short)DdiConnectionInfos.Misc.connected, 0);
				}
				catch(Exception) {
				}
				if(connected) {
					return iddi;
				}
				System.Type type = System.Type.GetTypeFromProgID("DdiX.DdiX.1");
				DDIXLib.IDdi iddi2 = (DDIXLib.IDdi)System.Activator.CreateInstance(type);
				iddi2.Connect(m.config.SqlServerDDI, "", "");
				iddi2.SetQuietMode(true);
				m.iDdiForFinalSelectExecution = iddi2;
				return iddi2;
			}
		}

		/// <summary>
		/// Converters are built once per connection from the assembly of the first method asked for
		/// and reused for every later method.
		/// </summary>
		private JSON2ObjectConverters getJSON2ObjectConverters(IOneMethodInfo omi) {
			if(null==m.jSON2ObjectConverters) m.jSON2ObjectConverters = new JSON2ObjectConverters(new string[] { omi.Assembly.Location });
			return m.jSON2ObjectConverters;
		}
		private List<DataColumn> manageSQL2005DataSetColumns(string path) {
			return null;
		}

		private static DataSet generateValueDataSetFromSQL2005ReturnValue(OneMethodInfo omi, object ret) {
			if(ret!=null) {
				if(ret.GetType()==typeof(DataSet)) {
					return (DataSet)ret;
				}
				else if(ret.GetType()==typeof(object[])) {
					object[] returnValueArray = (object[])ret;
					return ViewOneServiceDescriptionAsTablesWithSQL2005Support.BuildDataSetFromArrayOfObjects(returnValueArray, omi.Name);
				}
			}
			return null;
		}
		// looks for an object of type BAPIRET1, BAPIRET2 or BAPIRETURN, and throws an exception if it reports an error
		private void CheckIfBAPIRET(object obj) {
			if(null==obj)
				return;
			Type ty = obj.GetType();
			int isBapiRet = -1;
			if(ty.Name=="BAPIRET2")
				isBapiRet = 2;
			else if(ty.Name=="BAPIRET1")
				isBapiRet = 1;
			else if(ty.Name=="BAPIRETURN")
				isBapiRet = 0;
			else {
				return;
			}
			PropertyInfo[] pinfos = ty.GetProperties();
			bool throw_ = false;
			int piPos0 = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pinfos, "TYPE");
			if(piPos0<0)
				return;
			string msg = "";
			string code = "";
			string type = (string)pinfos[piPos0].GetValue(obj, null);
			// TYPE E or A throws. For BAPIRETURN, code V4213 is exempt and any other code prefixes
			// the message as "E, code, "; BAPIRET1 and BAPIRET2 throw with the message alone.
			if("E"==type || "A"==type) {
				throw_ = true;
				switch(isBapiRet) {
				case 0: {
					piPos0 = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pinfos, "CODE");
					if(piPos0>=0) {
						code = (string)pinfos[piPos0].GetValue(obj, null);
						if("V4213"==code) // won't throw
							throw_ = false;
						else {
							code = type+", "+code+", ";
						}
					}
					break;
				}
				}
			}
			piPos0 = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pinfos, "MESSAGE");
			if(piPos0>=0) {
				msg = (string)pinfos[piPos0].GetValue(obj, null);
			}
			if(throw_) {
				code += msg;
				throw new Exception(code);
			}
		}

		/// <summary>
		/// Only the return value and each parameter's root value are checked, not objects nested
		/// inside them.
		/// </summary>
		private void SearchAndManageBAPIRET(object ret, OneParameterContainer[] parametersToUse) {
			CheckIfBAPIRET(ret);
			for(int i = 0;i<parametersToUse.Count();i++)
				CheckIfBAPIRET(parametersToUse[i].ParameterRootNode.Value);
		}
		#endregion

		#region accessors
		///////
		// accessors
		///////
		public ICredentials GetCredentials() {
			return getCredentials();
		}

		public IUpdateUnknownSoapHeaders GetIUpdateUnknownSoapHeaders(OneMethodInfo omi) {
			return getIUpdateUnknownSoapHeaders(omi);
		}
		#endregion

		#region static

		private static AddPathIfNotPresent addVisionPathIfNotPresent;
		private static AddPathIfNotPresent addVisionPathIfNotPresent2;
		private static SimpleCurrentDomainAssemblyResolver assemblyResolver;

		/// <summary>
		/// Runs once before first use: sets up path handling for the D7VISION_PATH directory and
		/// this assembly's directory, and an assembly resolver over matching DLLs beside this
		/// assembly.
		/// </summary>
		static DdiX() {
			addVisionPathIfNotPresent = new AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
			addVisionPathIfNotPresent2 = new AddPathIfNotPresent(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), true);
			assemblyResolver = new SimpleCurrentDomainAssemblyResolver(
				System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location),
				"zalviro.*.dll"
				, "zalviro."
			);
			// The assignment replaces the protocol set, so TLS 1.2 is the only protocol
			// ServicePointManager allows from here on for the whole process.
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}

		#endregion

		#region inner

		/// <summary>
		/// sd0 throws when no service description was loaded, for instance when ServiceURL holds
		/// only blanks, and before connect when serviceDescriptions is still null.
		/// </summary>
		private class Members: IDisposable {
			public string configurationName;
			public string user;
			public string pass;
			public bool quietMode = false;
			public bool connected = false;
			public Config config = null;
			public List<OneServiceDescription> serviceDescriptions;
			public ViewOneServiceDescriptionAsTables viewOneServiceDescriptionAsTables;
			/// <summary>
			/// Starts with a default manager; updateCachingPolicies replaces it with the configured
			/// policies.
			/// </summary>
			public MapMethodName2CacheManager resultsCache = new MapMethodName2CacheManager();
			public Dictionary<string, IOneMethodInfo> mapMethods;
			public DbConnection cnxForExportAndCleanup;
			public ExportToDb.TempTablesHolderAndCleaner tempTablesHolder;
			public DDIXLib.IDdi iDdiForFinalSelectExecution;
			/// <summary>
			/// True between a successful firstData and the next successful abort; it routes
			/// describe, getFieldCount, getData and nextData to the inner driver.
			/// </summary>
			public bool firstDataRunning = false;
			public string[] twoTablesForGetRelations;
			/// <summary>
			/// Filled lazily by getUserDefaultSchema.
			/// </summary>
			public string currentDefaultSchema = null;
			public ITablesCommentProvider iTablesCommentProvider;
			public IColumnsCommentProvider iColumnsCommentProvider;
			public JSON2ObjectConverters jSON2ObjectConverters;
			#region accessors
			public OneServiceDescription sd0 {
				get {
					return serviceDescriptions[0];
				}
			}

			#endregion

			/// <summary>
			/// Dispose clears only the JSON converters; connections, temp tables and the inner
			/// driver are released by abortIntegration.
			/// </summary>
			public virtual void Dispose() {
				dispose(true);
			}

			private void dispose(bool disposing) {
				if(disposing) {
					if(null!=jSON2ObjectConverters)
						jSON2ObjectConverters.Clear();
				}
			}
		}
		#endregion
	}
}
