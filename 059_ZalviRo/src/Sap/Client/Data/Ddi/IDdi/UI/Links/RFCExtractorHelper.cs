/*
 * Reads SAP metadata by sending SQL-style queries through a DDIXLib connection. In these queries
 * an RFC module is addressed as tables under a delimited RFC schema: the input values go in the
 * WHERE clause on its "parameters" table, and the result rows come from a joined table of that
 * module. Every reader except GetCurrentlySelectedBAPIs first calls getCnx. On first use it asks
 * for a login, connects with a copy of the configuration limited to the six modules these queries
 * use, and keeps that connection for later calls. Rows are then walked with FirstData and
 * NextData, and GetData(1) reads the first selected column.
 */
namespace ZalviRo.Sap.Client.Data.Ddi.IDdi.UI.Links {
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Windows.Forms;
	using ZalviRo.Data;
	using ZalviRo.Data.Ddi;
	using ZalviRo.dordelix.Gui.Misc;
	using ZalviRo.Core.Forms;
	using ZalviRo.Sap.Client.Data.Ddi.IDdi;
	using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc;
	using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer;
	using DDIXLib;
	using global::Microsoft.VisualBasic;

	/// <summary>
	///   helper class for the LINKS project
	/// </summary>
	internal class RFCExtractorHelper : IRFCExtractorHelper {
		private string _configurationName;
		/// <summary>
		/// The source configuration. It is only cloned here and never modified.
		/// </summary>
		private Config config;
		/// <summary>
		/// Stays null until a connection succeeds; after that it is reused for the whole lifetime
		/// of the helper.
		/// </summary>
		private DDIXLib.IDdi ddi;
		private string pass;
		/// <summary>
		/// Null means the login form must be shown. Both credentials are reset to null when
		/// connecting fails.
		/// </summary>
		private string user;

		public RFCExtractorHelper(string configurationName, Config config) {
			this._configurationName = configurationName;
			this.config = config;
		}

		#region IRFCExtractorHelper members

		/// <summary>
		///   gets the currently selected bapis
		/// </summary>
		/// <returns>IList&lt;string&gt;</returns>
		public IList<string> GetCurrentlySelectedBAPIs() {
			// Needs no connection, unlike the other readers.
			return config.RFCList;
		}

		public DataTable ReadTable(string tableName) {
			getCnx();
			// Calls RPY_TABLE_READ for one table and returns its field list, with activation type
			// 'M', docu type 'U' and language 'EN' fixed. LENGTH and DECIMALS are read twice: once
			// converted to integers as Len and Dec, and once raw.
			var sql = "SELECT T1.\"FIELDNAME\",T1.\"DATATYPE\",ToInteger(T1.\"LENGTH\") as Len,ToInteger(T1.\"DECIMALS\") as Dec," +
			            "T1.\"DDTEXT\",T1.\"DTELNAME\",T1.\"CHECKTABLE\",T1.\"NOTNULL\",T1.\"DOMANAME\"," + "T1.\"PARAMID\",T1.\"LOGFLAG\"," +
			            "T1.\"HEADLEN\",T1.\"SCRLEN_S\",T1.\"SCRLEN_M\",T1.\"SCRLEN_L\",T1.\"LOWERCASE\",T1.\"VALUETAB\"," + "T1.\"CONVEXIT\",T1.\"REPTEXT\"," +
			            "T1.\"SCRTEXT_S\",T1.\"SCRTEXT_M\",T1.\"SCRTEXT_L\",T1.\"INTLENGTH\"," + "T1.\"INTTYPE\",T1.\"LENGTH\",T1.\"DECIMALS\"," +
			            "T1.\"OUTPUTLEN\",T1.\"SIGNFLAG\",T1.\"LANGFLAG\"," + "T1.\"VALUEEXIST\",T1.\"ADMINFIELD\",T1.\"KEYFLAG\"," +
			            "T1.\"REFTABLE\",T1.\"REFFIELD\",T1.\"INCLNAME\"" + " FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') +
			            ".\"RPY_TABLE_READ\".\"parameters\" parameters, " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_TABLE_READ\".\"TABL_FIELDS\" T1" +
			            " WHERE parameters.\"ACTIVATION_TYPE_I\"='M' AND parameters.\"DOCUTYPE\"='U' " + "AND parameters.\"TABLE_NAME\"='" + escapeLiteral(tableName) +
			            "' AND parameters.\"LANGUAGE\"='EN'" // M	Datenelement and TAB is saved
				;
			return ZalviRo.Data.Ddi.IDdi.Helper.BuildDataTable(ddi, ddi.FirstData(sql));
		}

		public DataTable ReadBAPIInterface(string bapiName) {
			getCnx();
			// Reads one function module's parameter list from RFC_GET_FUNCTION_INTERFACE, one row
			// per parameter.
			var sql = "SELECT PARAMS.\"PARAMCLASS\",PARAMS.\"PARAMETER\",PARAMS.\"TABNAME\",PARAMS.\"FIELDNAME\"," +
			            "PARAMS.\"EXID\",PARAMS.\"INTLENGTH\",PARAMS.\"DECIMALS\",PARAMS.\"DEFAULT\",PARAMS.\"PARAMTEXT\",PARAMS.\"OPTIONAL\"" + " FROM " +
			            ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RFC_GET_FUNCTION_INTERFACE\".\"parameters\" parameters, " +
			            ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RFC_GET_FUNCTION_INTERFACE\".\"PARAMS\" PARAMS" + " WHERE parameters.\"FUNCNAME\"='" +
			            escapeLiteral(bapiName) + "'";
			return ZalviRo.Data.Ddi.IDdi.Helper.BuildDataTable(ddi, ddi.FirstData(sql));
		}

		public void GetFunctionGroupAndText(DataTable dt, string funcNameMask, string groupNameMask, string searchedLanguage, string functionTextMask) {
			getCnx();
			var sql = buildSQL(funcNameMask, groupNameMask, searchedLanguage, functionTextMask);
			// Appends the first three columns of each row (name, group, short text) to dt, which
			// must already have columns for them. APPL and HOST are selected but not copied.
			var next = ddi.FirstData(sql);
			while(next) {
				dt.Rows.Add(new object[] {ddi.GetData(1), ddi.GetData(2), ddi.GetData(3)});
				next = ddi.NextData();
			}
			// Reached only after the last row has been read; if anything in the loop throws, this
			// call is skipped.
			ddi.AbortIntegration();
		}

		public IDictionary<string, string> GetMapGroup2Text() {
			getCnx();
			// Passes '*' as the group name. If a group name comes back twice, the last text wins,
			// because the indexer overwrites the earlier entry.
			var sql = "\r\n" + " SELECT GROUPS.\"GROUPNAME\", GROUPS.\"STEXT\" \r\n" + " FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') +
			            ".\"RFC_GROUP_SEARCH\".\"parameters\" parameters, " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') +
			            ".\"RFC_GROUP_SEARCH\".\"GROUPS\" GROUPS \r\n" + " WHERE parameters.\"GROUPNAME\"='*'";
			var next = ddi.FirstData(sql);
			IDictionary<string, string> map = new Dictionary<string, string>();
			while(next) {
				map[ddi.GetData(1)] = ddi.GetData(2);
				next = ddi.NextData();
			}
			return map;
		}

		public IList<string> GetBAPICode(string bapiName) {
			getCnx();
			var lstLines = new List<string>();

			bool foundLines = false;
			string sql;
			// When the connection lists RPY_FUNCTIONMODULE_READ_NEW, its NEW_SOURCE table (column
			// STRING) is tried first. Its SOURCE table (column LINE) is tried only if that query
			// returns no row. Without that module, SOURCE of RPY_FUNCTIONMODULE_READ is used
			// instead.
			if(hasRPY_FUNCTIONMODULE_READ_NEW()) {
				sql = "SELECT T1.\"STRING\" FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ_NEW\".\"parameters\" parameters, " +
				      ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ_NEW\".\"NEW_SOURCE\" T1" + " WHERE parameters.\"FUNCTIONNAME\"='" +
				      escapeLiteral(bapiName) + "'";
				foundLines = ddi.FirstData(sql);
				if(!foundLines) {
					sql = "SELECT T1.\"LINE\" FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ_NEW\".\"parameters\" parameters, " +
					      ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ_NEW\".\"SOURCE\" T1" + " WHERE parameters.\"FUNCTIONNAME\"='" +
					      escapeLiteral(bapiName) + "'";
					foundLines = ddi.FirstData(sql);
				}
			} else {
				sql = "SELECT T1.\"LINE\" FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ\".\"parameters\" parameters, " +
				      ZalviRo.Data.Helper.AddDelimiter("RFC", '"') + ".\"RPY_FUNCTIONMODULE_READ\".\"SOURCE\" T1 WHERE parameters.\"FUNCTIONNAME\"='" + escapeLiteral(bapiName) +
				      "'";
				foundLines = ddi.FirstData(sql);
			}
			// Whichever query matched, column 1 holds one source line. When nothing matched, the
			// method returns an empty list, not null.
			while(foundLines) {
				lstLines.Add(ddi.GetData(1));
				foundLines = ddi.NextData();
			}
			return lstLines;
		}

		#endregion

		/// <summary>
		/// Does nothing once ddi is set. The login form is shown only while user is null, so after
		/// a failed connect the next call asks for credentials again.
		/// </summary>
		private void getCnx() {
			if(ddi == null) {
				bool shouldThrow = false;
				try {
					if(user == null) {
						var form = new FormLoginSAP();
						if(DialogResult.OK != form.ShowDialog()) {
							// s'il a cancelled
							shouldThrow = true;
							// shouldThrow marks a cancel, so the catch rethrows it at once. On any
							// other failure the catch forgets the credentials first.
							throw new Exception("canceled");
						}

						user = form.User;
						pass = form.Pass;
					}

					using(new WaitCursor()) {
						// This is reached only if the form returned OK with a null User; empty
						// strings are then sent instead.
						if(user == null) {
							user = string.Empty;
							pass = string.Empty;
						}

						// The fixed module list below is set on a clone, so the RFCList of config
						// is not replaced.
						var configNecessary = (Config) config.Clone();
						configNecessary.RFCList = new List<string>();
						// rfc necessary in order to get data from SAP
						configNecessary.RFCList.Add("RFC_FUNCTION_SEARCH");
						configNecessary.RFCList.Add("RFC_GROUP_SEARCH");
						configNecessary.RFCList.Add("RFC_GET_FUNCTION_INTERFACE");
						configNecessary.RFCList.Add("RPY_TABLE_READ");
						configNecessary.RFCList.Add("RPY_FUNCTIONMODULE_READ");
						configNecessary.RFCList.Add("RPY_FUNCTIONMODULE_READ_NEW");
						var DdiX = new DdiX(configNecessary);
						((DDIXLib.IDdi) DdiX).Connect(_configurationName, user, pass);
						// ddi is assigned only after Connect returns, so a failed connect leaves
						// it null and the next call tries again.
						ddi = DdiX;
						// These record the credentials of the latest successful connection.
						LastUserUsed = user;
						LastPassUsed = pass;
					}
				} catch(Exception) {
					if(shouldThrow) {
						throw;
					}
					// After this, user is null again, so the next getCnx shows the login form
					// before reconnecting.
					user = null;
					pass = null;
					throw;
				}
			}

		}

		/// <summary>
		/// Every '*' in functionTextMask becomes SQL '%', and the result is wrapped in '%'. For
		/// example, SALES*ORDER gives LIKE '%SALES%ORDER%'. The name and group masks go to
		/// RFC_FUNCTION_SEARCH unchanged, and the rows are ordered by function name, then by group.
		/// A null functionTextMask throws at Replace.
		/// </summary>
		private string buildSQL(string funcNameMask, string groupNameMask, string searchedLanguage, string functionTextMask) {
			return "\r\n" + " SELECT FUNCTIONS.\"FUNCNAME\",\r\n" + " FUNCTIONS.\"GROUPNAME\",\r\n" + " FUNCTIONS.\"STEXT\", \r\n" +
			       " FUNCTIONS.\"APPL\",\r\n" + " FUNCTIONS.\"HOST\"\r\n" + " FROM " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') +
			       ".\"RFC_FUNCTION_SEARCH\".\"parameters\" parameters, " + ZalviRo.Data.Helper.AddDelimiter("RFC", '"') +
			       ".\"RFC_FUNCTION_SEARCH\".\"FUNCTIONS\" FUNCTIONS \r\n WHERE \r\n parameters.\"FUNCNAME\"='" +
			       escapeLiteral(funcNameMask) + "'\r\n AND parameters.\"GROUPNAME\"='" + escapeLiteral(groupNameMask) + "'\r\n AND parameters.\"LANGUAGE\"='" +
			       escapeLiteral(searchedLanguage) + "'\r\n AND FUNCTIONS.\"STEXT\" LIKE '%" + escapeLiteral(functionTextMask.Replace('*', '%')) + "%'\r\n ORDER BY 1,2";
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted literal; for example, A'B
		/// becomes A''B. Null is returned as null, which string concatenation turns into empty
		/// text.
		/// </summary>
		private static string escapeLiteral(string value) {
			return value == null ? value : value.Replace("'", "''");
		}

		public string LastUserUsed {
			get;
			set;
		}

		public string LastPassUsed {
			get;
			set;
		}

		/// <summary>
		/// When called from GetBAPICode, this getCnx call is a no-op because the connection is
		/// already open. A count of zero from FirstTable returns false without building the
		/// metadata table.
		/// </summary>
		private bool hasRPY_FUNCTIONMODULE_READ_NEW() {
			getCnx();
			// must be called before ddi.FirstData
			var tableNames = ddi.FirstTable(ZalviRo.Data.Helper.AddDelimiter("RFC", '"'));
			if(0 == tableNames) {
				return false;
			}
			// extract all the different table names
			var dtMetadata = ZalviRo.Data.Ddi.IDdi.Helper.BuildDataTable(ddi);
			// check that RPY_FUNCTIONMODULE_READ_NEW exist
			var count = dtMetadata.AsEnumerable().Where(data => ((string) data[0]).Contains(".\"RPY_FUNCTIONMODULE_READ_NEW\"")).Select(data => 1).Count();
			return 0 < count;
		}

	}

}
