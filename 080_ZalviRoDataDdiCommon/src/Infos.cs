/*
 * Builds a static catalog, once per process, of the options that can be set on or read from a data
 * connection. Each entry pairs an enum value with the type of value it carries, the connection id
 * it applies to, optional flags and a description. The static constructor fills two arrays and
 * then indexes each one by enum value in a dictionary, so the arrays keep every entry while the
 * dictionaries keep one entry per enum value. Every instance shares that static state: two
 * properties hand out the arrays, and one factory method looks an option up in the set dictionary
 * and instantiates its value type by reflection.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ZalviRo.Data.Ddi.Common
{
	/// <summary>
	/// Exposed to COM under a fixed class id, which is the identity COM callers use to find and
	/// create the class, so changing the Guid changes how it is located. The class holds no
	/// instance fields: every member reads the static tables, so any number of instances, created
	/// from .NET or through COM, see the same catalog. Creating the first instance, or touching any
	/// member, runs the static constructor first, so the tables are always complete by the time a
	/// property or factory method runs.
	/// </summary>
	[ComVisible(true), Guid("BB212263-22CF-46ae-BDCB-491884D36C29")]
	public class Infos : IInfos
	{
		/// <summary>
		/// Every set-option entry in the order written, duplicates included: one enum value may be
		/// listed several times, with different connection ids and even different value types.
		/// SetInfosInfos returns this exact array, so its order is the order callers enumerate, and
		/// it is the only place where all the per-connection variants of an option stay visible.
		/// </summary>
		private static SetInfoInfos[] setInfosInfos;
		/// <summary>
		/// Index from set-option enum value to a single entry, built from setInfosInfos at the end
		/// of the static constructor. When an enum value occurs several times in the array, only
		/// the entry listed last is kept here. For example, MI_DDIAP4_SETINFO_ISOLATION_LEVEL is
		/// listed for AP4, then DRDA, then DEFAULT, so this map holds the DEFAULT entry.
		/// CreateAskShowSetInfoParameter resolves options through this map alone, never through the
		/// array.
		/// </summary>
		private static Dictionary<SetInfoEnum, SetInfoInfos> mapSetInfosInfos;
		/// <summary>
		/// Every get-option entry in the order written, duplicates included, returned as is by
		/// GetInfosInfos. As with the set side, one enum value can appear under several connection
		/// ids, each entry with its own value type and description.
		/// </summary>
		private static GetInfoInfos[] getInfosInfos;
		/// <summary>
		/// Index from get-option enum value to a single entry, keeping the last one listed for each
		/// value. MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400 appears for AP4 (bool), DRDA (string),
		/// IP4 (short), ODBC (DBC) and then four times for DEFAULT (string). The entry stored here
		/// is the final DEFAULT one, which is flagged Obsolete and has an empty description.
		/// </summary>
		private static Dictionary<GetInfoEnum, GetInfoInfos> mapGetInfosInfos;

		/// <summary>
		/// Runs once, before the first instance is created or any static member is used, and the
		/// runtime runs it on a single thread, so no other code can observe half-built tables. The
		/// order of steps matters: each dictionary is created empty right after its array, and both
		/// dictionaries are filled only at the end, once both arrays exist. If any entry
		/// constructor here throws, type initialization fails, and every later use of Infos throws
		/// TypeInitializationException instead of retrying.
		/// </summary>
		static Infos()
		{
			// Each entry is built from the option's enum value, the type of value it carries, the
			// connection id it applies to, an optional flags value, and finally a description,
			// which may be empty and is not read anywhere in this class. Flags are combined with
			// |, so one entry can carry several, such as Internal together with Obsolete or
			// ComInterface. Per-connection variants may differ in type:
			// MI_DDID7DCC_SETINFO_GET_CONNECTION_TIMEOUT is int for DDID7DCC but SetInfoString for
			// DDID7WFS. Because the map keeps the last duplicate, reordering these lines can
			// change which type the factory method instantiates.
			setInfosInfos = new SetInfoInfos[]
			{
				new SetInfoInfos(SetInfoEnum.MI_DDI_CPP_SETINFO_AUTO_FORMAT_TO_STANDARD_FORMAT, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "clDDICnx::GetData(), FormatData()"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_ISOLATION_LEVEL, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "0=SQ4_COMMIT_NONE, 1=SQ4_COMMIT_ALL, 2=SQ4_COMMIT_CHG, 3=SQ4_COMMIT_CS"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_NUM_ROWS, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "Number of rows to retrieve by block"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_MULTI_LINE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "Number of rows to retrieve by fetch"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_WANT_TO_DO_UPDATES, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "Allow updates (DRDA)"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_WANT_EXTENDED_SQL_SELECT, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "Force Extended SQL (= don't use 'PCS' SQL)"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_WANT_PCS_SQL_SELECT, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, "Force 'PCS' SQL (= don't use Extended SQL"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_WANT_LOGON, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, InfoFlagsEnum.Internal, "Force usage of a logon (APPC stuff)"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_WANT_THIS_USER, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, InfoFlagsEnum.Internal, "Force userid"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_SYSTEM_CALL, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_GET_CONNECTION, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7DCC, InfoFlagsEnum.Internal, "Get a connection to the specified Configration Name"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_GET_CONNECTION_TIMEOUT, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7DCC, InfoFlagsEnum.Internal, "Delay (in milliseconds) tp wait for the cache to be avaibable"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_IGNORE_SECURE_LOGIN, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7DCC, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_LOAD_WFS, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Load a DataSelect WFS selection file"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_GET_CONNECTION, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, "Set userid"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_GET_CONNECTION_TIMEOUT, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, "Set password"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7DCC_SETINFO_IGNORE_SECURE_LOGIN, typeof(stDDId7WfsDefineParameterInfo), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, "Define a selection parameter (stDDId7WfsDefineParameterInfo*)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_SET_WFS_FROM_INPUT_SQL_LST_PARAMETER, typeof(stDDId7WfsSetd7WfsFromInputSqlLstParameterInfo), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, "Define a selection parameter (stDDId7WfsSetd7WfsFromInputSqlLstParameterInfo)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_GET_CONNECTION_TIMEOUT, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, "Delay (in milliseconds) to wait for the cache to be avaibable"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_LOAD_WFR, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Load a DataSelect WFR report file"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_EXPORT_WFR, typeof(stDDId7WfsExportToHtml), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Export current report (stDDId7WfsExportToHtml)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_EXPORT_WFR_2_PDF, typeof(stDDId7WfsExportToPDF), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Export current report to PDF (stDDId7WfsExportToPDF)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_EXPORT_WFR2, typeof(stDDId7WfsExportToHtml2), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Export current report (stDDId7WfsExportToHtml2)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_SET_ALIAS_AND_SQL, typeof(stDDId7WfsAliasAndSql), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Set SQL + DataSource as current query"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_LOAD_ITEM, typeof(stDDID7WFV_LOAD_ITEM), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Load a ZalviRo Builder Project"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_COOKIE, typeof(D7Cookie), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.ComInterface | InfoFlagsEnum.Internal, "Set the cookie (ID7Cookie) to use for query execution"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_DEFINE_PARAMETER, typeof(stDDID7WFV_DEFINE_PARAMETER), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Define a parameter value"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_GET_CONNECTION_TIMEOUT, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Delay (in milliseconds) tp wait for the cache to be avaibable"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_EXPORT_PDF, typeof(stDDID7WFV_PDF_EXPORT), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Export current item to PDF"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_EXPORT_HTML, typeof(stDDID7WFV_HTML_EXPORT), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Export current item to HTML"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_EXPORT_OUTPUT, typeof(stDDID7WFV_OUTPUT_EXPORT), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Export current item to an output format"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_SET_APPEND_FORMATTED_DATA, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Return Data\\tFormattedData instead of Data when calling GetData()"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_GET_SELECTED_FIELDS_FORMAT, typeof(stDDID7WFV_GET_SELECTED_FIELDS_FORMAT), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Get Selected Fields Format"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_PREPARE_LIST_VISION_ITEMS, typeof(stDDID7WFV_PREPARE_LIST_VISION_ITEMS), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Load a project and set the item type to use (query, report, ...)"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_DELETE_EXPORTED_ITEM_FILES, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Delete generated files for an exportID"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_EXPORT_OUTPUT2, typeof(stDDID7WFV_OUTPUT_EXPORT2), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Export current item to an output format"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_LOAD_ITEM2, typeof(stDDID7WFV_LOAD_ITEM), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Load a ZalviRo Builder Project"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_GET_PARAM_INFO, typeof(stDDID7WFV_LOAD_ITEM_EX), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Get Parameters for a project and a item"),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_PREPARE_LIST_VISION_ITEMS_EX, typeof(void), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFV_SETINFO_EXPORT_CUBE, typeof(stDDID7WFV_EXPORT_CUBE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFV, InfoFlagsEnum.Internal, "Export a cube"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_ISOLATION_LEVEL, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DRDA, InfoFlagsEnum.Internal, "Set Isolation Level"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_MULTI_LINE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DRDA, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "TRUE/FALSE"),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_AUTO_START_DDISRVPR, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Auto start ddisrvpr.exe shared memory process"),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_DISABLE_DEFAULT_LOGIN, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_ENABLE_ALTERNATE_CHECK_PROCESSED_NOT_DEAD, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_SYSTEM_CALL, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSS_SETINFO_REAL_CONFIGURATION_ALIAS, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_DISABLE_DEFAULT_LOGIN, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSS_SETINFO_FORCE_DEMO_MODE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal, "Force demonstration mode (E=>A, 1=>2)"),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSS_SETINFO_WEB_CONNECT_MODE, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_SYSTEM_CALL, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSS_SETINFO_REAL_CONFIGURATION_ALIAS, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_DISABLE_DEFAULT_LOGIN, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIIP4_SETINFO_LIST_OBJECTS, typeof(stDDIIP4_LIST_OBJECTS), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, "Get List of iSeries objects"),
				new SetInfoInfos(SetInfoEnum.MI_DDIDSM_SETINFO_AUTO_START_DDISRVPR, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_ODBC, "Use SQLConnect() instead of SQLDriverConnect"),
				new SetInfoInfos(SetInfoEnum.MI_DDIODBC_SETINFO_DISABLE_STANDARD_PARSE_BEHAVIOUR, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_ODBC, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDISEC_SETINFO_NT_AUTHENTICATED, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDISEC_SETINFO_FORCE_SQLCHECK, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, "For SQL query components (objects specified in the FROM clauses) to be verified before being submitted."),
				new SetInfoInfos(SetInfoEnum.MI_DDISEC_SETINFO_DISABLE_SQLCHECK, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, "Disable SQL query components (objects specified in the FROM clauses) verification before being submitted."),
				new SetInfoInfos(SetInfoEnum.MI_DDISEC_SETINFO_GET_MODEL_PARAMETER_VALUE, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, "Prepare to get the list of parameters for the current user (if passed value is an empty string) or the list of values for a specific parameter for the current user (used before MI_DDISEC_GETINFO_GET_MODEL_PARAMETER_VALUE)"),
				new SetInfoInfos(SetInfoEnum.MI_DDISEC_SETINFO_NT_AUTHENTICATED, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDID7WFS_SETINFO_LOAD_WFS, typeof(Ddi), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDIX2DDI, InfoFlagsEnum.ComInterface | InfoFlagsEnum.Internal, "Attach a IDdi"),
				new SetInfoInfos(SetInfoEnum.MI_DDIX2DDI_SETINFO_ENABLE_THREADID_CHECK, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDIX2DDI, InfoFlagsEnum.Internal, "Enable check of threadid on each call (threadid must match the threadid of the thread which has used MI_DDIX2DDI_SETINFO_ATTACH_IDDI"),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_ANSI_MODE_FLAG_EXECDIRECT, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Defines if non SELECT queries should be passed with the ANSI character set (not meaningful for UNICODE enabled Data Sources)"),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_ANSI_MODE_UNSUPPORTED_FLAGS, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_ANSI_MODE_FLAG_EXECDIRECT, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_BLOCKING_MODE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_ISOLATION_LEVEL, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "\r\nDRDA only at this time,\r\n0=MI_ISOLATION_LEVEL_COMMIT_NONE (*NONE),\r\n1=MI_ISOLATION_LEVEL_COMMIT_ALL (Repeatable Read),\r\n2=MI_ISOLATION_LEVEL_COMMIT_CHG (Read Uncommitted),\r\n3=MI_ISOLATION_LEVEL_COMMIT_CS (Read Committed (Cursor Stability)),\r\n4=MI_ISOLATION_LEVEL_COMMIT_RR (RR = SERIALIZABLE),\r\n9=MI_ISOLATION_LEVEL_RESERVED (For static SQL (DRDA))\r\n\t\t\t"),
				new SetInfoInfos(SetInfoEnum.MI_DDIAP4_SETINFO_MULTI_LINE, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_SECURE_USERID, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_USE_OS_SECURITY, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_ANSI_MODE, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_QUERY_TIMEOUT, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Delay to wait for a query execution (partially supported)"),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_FORCE_JOIN_STYLE, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_USERID, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_FORGET_FMI_DDI_HANDLE, typeof(HINSTANCE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_CONFIGURATION_HANDLE, typeof(HANDLE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_FMI_ATTACH_THREAD, typeof(void), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_FMI_DETACH_THREAD, typeof(void), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_PASSWORD, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_SQLFUNC, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_TABLES_FOR_RELATIONS, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_CONFIG_OBJECT, typeof(IntPtr), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.ComInterface | InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_REFRESH_INTERNAL_DATA, typeof(long), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_CANCEL_QUERY, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_PREPARE_FOR_ASYNC_FIRSTDATA, typeof(void), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_DATABASE_NAME, typeof(SetInfoString), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_FORCEBLOCKINGWAIT, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_QUIET_MODE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new SetInfoInfos(SetInfoEnum.MI_SETINFO_NULL_MARKER_ALLOWED, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "")
			};
			// Created empty here and filled only after both arrays are built. No lookup can run in
			// between, because the static constructor finishes before any other member of the
			// class is reached.
			mapSetInfosInfos = new Dictionary<SetInfoEnum, SetInfoInfos>();

			// Built the same way as the set array: enum value, value type, connection id, optional
			// flags, then a description. Some values repeat under different connection ids with
			// different types, and some repeat under the same connection id.
			// MI_DDISEC_GETINFO_NT_AUTHENTICATED is listed twice for SEC with identical settings,
			// and MI_DDIIP4_GETINFO_DBXLIB is listed twice for IP4. The array keeps every
			// occurrence, while the map ends up with only one of them.
			getInfosInfos = new GetInfoInfos[]
			{
				new GetInfoInfos(GetInfoEnum.MI_ACTIVE_DDI_GETINFO_DDISRV_DDI_CONNECTION_INFOS, typeof(SafeByteArray), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_ACTIVE_DDI_GETINFO_GET_IFCF, typeof(Fcf), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.ComInterface | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_DATE_FORMAT, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, InfoFlagsEnum.Internal, "0=DATEFMT_NONE (unknown), 1=DATEFMT_YMD, 2=DATEFMT_MDY, 3=DATEFMT_DMY, 4=DATEFMT_JUL"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_STF_SELECT_MODE, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDID7DCC_GETINFO_PASSWORD, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7DCC, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDID7DCC_GETINFO_PASSWORD, typeof(Cd7WfsParameterInfoArray), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.HGlobal | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDID7WFS_GETINFO_GET_PARAMETER_INPUT_LST_VALUES, typeof(stDDId7WfsGetParameterInputLstValuesInfo), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDID7WFS_GETINFO_GET_CD7WFS_REFERENCE, typeof(Cd7WfsOrCd7Wfr), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Pointer | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDID7WFS_GETINFO_GET_CONFIG16, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDID7WFS, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DRDA, InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIDSS_GETINFO_AS400_DATE_FORMAT, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, InfoFlagsEnum.Internal, "0=DATEFMT_NONE (unknown), 1=DATEFMT_YMD, 2=DATEFMT_MDY, 3=DATEFMT_DMY, 4=DATEFMT_JUL"),
				new GetInfoInfos(GetInfoEnum.MI_DDIDSS_GETINFO_CONNECT_SERVER_VERSION, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIDSS_GETINFO_CHECK_CURRENT_CONNECTION, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DSS, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, "0=DATEFMT_NONE (unknown), 1=DATEFMT_YMD, 2=DATEFMT_MDY, 3=DATEFMT_DMY, 4=DATEFMT_JUL"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_DATE_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIIP4_GETINFO_DBXLIB, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIIP4_GETINFO_DBXFIL, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIIP4_GETINFO_DBXLFI, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(DBC), DdiConnectionInfos.DdiIds.MI_DDI_ID_ODBC, InfoFlagsEnum.Pointer | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_DATE_FORMAT, typeof(ENV), DdiConnectionInfos.DdiIds.MI_DDI_ID_ODBC, InfoFlagsEnum.Pointer | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDITD_GETINFO_SERVER_VERSION, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_TERADATA, InfoFlagsEnum.Internal, "Get Teradata Server Version (xx.xx.xx)"),
				new GetInfoInfos(GetInfoEnum.MI_DDIIP4_GETINFO_DBXLIB, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDISEC_GETINFO_NT_AUTHENTICATED, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDISEC_GETINFO_GET_MODEL_PARAMETER_VALUE, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, "returns all parameters (PARAM1\tDESCRITION1\tPARAM2\tDESCRIPTION2... \0) or one parameter values (Value1\tValue2...\0) (used after MI_DDISEC_SETINFO_GET_MODEL_PARAMETER_VALUE)"),
				new GetInfoInfos(GetInfoEnum.MI_DDISEC_GETINFO_NT_AUTHENTICATED, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_SEC, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDISQL_GETINFO_NATIVECLIENT_VERSION, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_SQL, "Returns SQL Server Client Version used for current connection"),
				new GetInfoInfos(GetInfoEnum.MI_DDIWEBSERVICES_GETINFO_IS_SAP, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_WEBSERVICES, "Returns TRUE if the DataSource is in SAP mode"),
				new GetInfoInfos(GetInfoEnum.MI_DDIX2DDI_GETINFO_ATTACHED_IDDI, typeof(Ddi), DdiConnectionInfos.DdiIds.MI_DDI_ID_DDIX2DDI, InfoFlagsEnum.Internal, "Returns the currently attached IDdi"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_CURSOR_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Returns current cursor name; partially suppported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SQLCODE, typeof(int), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Returns last SQLCode; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native date format for the current connection"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "returns the underlying Ddi Module File Name for the current connection; not working through Connect"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_DATE_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native time format for the current connection "),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_DATE_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "returns the underlying Server Name for the current connection; not working through Connect"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_STF_SELECT_MODE, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "returns the underlying Configuration Name for the current connection; not working through Connect"),
				new GetInfoInfos(GetInfoEnum.MI_DDIAP4_GETINFO_STF_SELECT_MODE, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native datetime format for the current connection"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_DATE_LIKE_NUM, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "true if the date format does not need to be quoted (')"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_STDDEV_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_STDDEVP_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_VAR_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_VARP_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDIDSS_SEPARATORS, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Identifiers separators (usually '.' or '..', iSeries separators are '/(,' ), the longest path form is LIBRARY/FILE(MEMBER,FORMAT)"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SPOOLER_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, "APPC iSeries and DRDA on iSeries only"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_OUTPUT_CREATOR, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, "Supervisor stuff"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_CONNECTED, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "true if we are currently connected to the underlying DataSource; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_NON_MI_CONNECTION, typeof(NON_MI_CONNECTION), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Pointer | InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SERVER_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Meaning varies according to the DataSource: "),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_CONNECTED_WITH_RUNCOMMAND, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "iSeries stuff"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_USES_FMI_HELPER, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDI_ID, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Get Current DDI Id"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_PARSE_TABLES_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "returns base name of the required resources stored in DDIPARS.DLL to parse a native SELECT query"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_NULLABLE_FLAG_IN_COLUMNS, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "true if the Nullable column of an object descrption is significant"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_LIKE_DELIMITERS_IN_OBJECT_NAME, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, "assume true"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SETLOGON_CAPABILITY, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Obsolete, "assume true"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SEPARATOR, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Identifiers separators (usually '.' or '..', iSeries separators are '/(,' ), the longest path form is LIBRARY/FILE(MEMBER,FORMAT)"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_REAL_DDI_HANDLE, typeof(HINSTANCE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DELIMITOR, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Usualy \", might be [] or something else for future Data Sources; from 0 to 2 characters"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SMALL_PARSER_FORMS_COUNT, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Number of valid object forms"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SMALL_PARSER_ONE_FORM, typeof(ByteBuffer), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "INPUT: the 2 first bytes of the buffer are a short representing the number of the form to retrive; OUTPUT: 1st short=# of tokens in form, 2nd short=level of form, shorts=tokens"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_INTERFACE_FUNCTIONS_HANDLE, typeof(clDDIFunctionsGroups), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.HGlobal | InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Returns information about functions supported by the DataSource"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_CONFIGURATION_HANDLE, typeof(HANDLE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.HGlobal | InfoFlagsEnum.Internal, "DataSource Configuration; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SMALL_PARSER_ESCAPE_CHAR, typeof(char), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Escape char to use for LIKE predicates"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_INTERFACE_FUNCTIONS_IN_STRING, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_INTERFACE_FUNCTIONS_IN_STRING2, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "return the DataSource functions as defined in the matching FCTxxx file (in RENRINO)"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_REMOTE_DDI_ID, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Get Current DDI Id; if the current DataSource Type is 'Connect', then return the underlying DDI Id used at the server level"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DATE_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native date format for the current connection"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_TIME_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native time format for the current connection"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_TIMESTAMP_FORMAT, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the native datetime format for the current connection"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DATE_LIKE_NUM, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_FCT_FILE, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "return the DataSource functions FCTxxx file (in RENRINO)"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DESCRIBE_FIRSTDATA_ERROR, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "0=MI_DESCRIBE_ERROR_NO_DESCRIPTION, 1=MI_DESCRIBE_ERROR_OBJECT_EXISTS, 2=MI_DESCRIBE_ERROR_INTEGRITY_VIOLATION, 3=MI_DESCRIBE_ERROR_OBJECT_DOESNT_EXIST; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_CONFIGURATION_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "Returns the current Configuration Name"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_STDEV_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_OPTIMIZE_PREP, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_STDEVP_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_VAR_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_VARP_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_FMI_ID, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "Returns the FMIHELPR Id for a DDI using thread local storage"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_I_WANT_TOPLAY_WITH_SQL, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, "Related with left to right written languages"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DDI_FUNCTIONS, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_UNION_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_UNION_ALL_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_INTERSECT_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_MINUS_SYNTAX, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_USERID, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DATABASE_NAME, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_OLEDB_CONNECTION_STRING, typeof(TODO), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_RELATIONS, typeof(TODO), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_STRING_FOR_CANCEL_QUERY, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_INFOS_FOR_IDdiProviderForCancelQuery, typeof(string), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_SECURITY_ERROR, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "returns true if last error is related with security; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_NULLABLE_FLAG_IN_DESCRIBE, typeof(TODO), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_DESCRIBE_ERROR, typeof(short), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, "0=MI_DESCRIBE_ERROR_NO_DESCRIPTION, 1=MI_DESCRIBE_ERROR_OBJECT_EXISTS, 2=MI_DESCRIBE_ERROR_INTEGRITY_VIOLATION, 3=MI_DESCRIBE_ERROR_OBJECT_DOESNT_EXIST; partially supported"),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_HAS_DATABASE_LEVEL_IN_TABLE_NAME, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal | InfoFlagsEnum.Obsolete, ""),
				new GetInfoInfos(GetInfoEnum.MI_GETINFO_NATIVE_TYPES, typeof(HANDLE), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.HGlobal | InfoFlagsEnum.Internal, "DDI Specific information about last Prepare or FirstData; used by the 'Store on Server' feature"),
				new GetInfoInfos(GetInfoEnum.MI_SLEEPING_DDI_THREADS_GETINFO_DEMO_FLAG, typeof(bool), DdiConnectionInfos.DdiIds.MI_DDI_ID_DEFAULT, InfoFlagsEnum.Internal, "")
			};
			// Created empty like the set map and filled by the second loop below, after both
			// arrays are complete.
			mapGetInfosInfos = new Dictionary<GetInfoEnum, GetInfoInfos>();

			// The loop assigns through the indexer rather than calling Add, so a repeated enum
			// value overwrites the earlier entry instead of throwing ArgumentException. The array
			// is walked from index 0 upward, so the last occurrence wins. Example:
			// MI_DDID7DCC_SETINFO_IGNORE_SECURE_LOGIN is first stored with type bool for DDID7DCC,
			// then replaced by the DDID7WFS entry whose type is stDDId7WfsDefineParameterInfo.
			for (int i = 0; i < setInfosInfos.Length; i++)
			{
				// Info is the enum value that becomes the key. SetInfoInfos is a reference type,
				// as the covariant array conversion in SetInfosInfos requires, so the map stores
				// references to the same objects that the array holds, not copies.
				SetInfoInfos setInfo = setInfosInfos[i];
				// If an earlier entry had this key, it remains only in the array from this point
				// on. A caller that needs a non-default connection's variant must find it in
				// SetInfosInfos, because the map cannot return it.
				mapSetInfosInfos[setInfo.Info] = setInfo;
			}
			// The same last-wins rule applies to get options. Tracing
			// MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400, the key first maps to the AP4 bool entry,
			// and is then overwritten by DRDA, IP4, ODBC and each DEFAULT entry in turn, ending
			// with the final DEFAULT string entry.
			for (int i = 0; i < getInfosInfos.Length; i++)
			{
				// As on the set side, GetInfoInfos must be a reference type for the covariant
				// return in GetInfosInfos, so this map and the array share the same entry objects.
				GetInfoInfos getInfo = getInfosInfos[i];
				// Two entries that are identical in every field, such as the duplicated
				// MI_DDISEC_GETINFO_NT_AUTHENTICATED, leave the map with the later object, which
				// is indistinguishable from the earlier one.
				mapGetInfosInfos[getInfo.Info] = getInfo;
			}
		}

		/// <summary>
		/// Returns the static array itself, so every caller and every instance gets the same array
		/// object, in declaration order and with duplicates. The SetInfoInfos[] is handed out as
		/// ISetInfosInfos[] through array covariance. Reading works normally, but storing any
		/// element that is not a SetInfoInfos throws ArrayTypeMismatchException. Storing a
		/// SetInfoInfos does succeed and changes what every later caller enumerates, but it leaves
		/// mapSetInfosInfos unchanged, so the factory method would keep resolving through the old
		/// entry.
		/// </summary>
		public ISetInfosInfos[] SetInfosInfos
		{
			// No copy is made on each call. The array length is fixed by the static constructor,
			// and callers see the same reference every time.
			get { return setInfosInfos; }
		}

		/// <summary>
		/// Counterpart of SetInfosInfos for get options, with the same sharing and covariance
		/// rules: writes through the returned IGetInfosInfos[] reach the shared array, a
		/// non-GetInfoInfos element throws ArrayTypeMismatchException, and mapGetInfosInfos does
		/// not follow such writes.
		/// </summary>
		public IGetInfosInfos[] GetInfosInfos
		{
			// The returned array is the one that holds every per-connection variant of a get
			// option, including those that mapGetInfosInfos replaced while it was being filled.
			get { return getInfosInfos; }
		}

		/// <summary>
		/// Resolves the option by enum value only, so the connection id plays no part: the type
		/// used is the one on whichever entry for that value was listed last. Example: for
		/// MI_DDID7DCC_SETINFO_GET_CONNECTION_TIMEOUT, the DDID7WFS entry with SetInfoString
		/// replaced the DDID7DCC int entry, so SetInfoString is the type whose constructor is
		/// sought. An editor results only if that type also has a public parameterless constructor
		/// and implements IAskShowInfoParameter.
		/// </summary>
		public IAskShowInfoParameter CreateAskShowSetInfoParameter(SetInfoEnum info)
		{
			// Looks up the catalog entry for the option, then creates an instance of its value
			// type through the public parameterless constructor. If the option has no entry, the
			// dictionary indexer throws KeyNotFoundException. If the type has no public
			// parameterless constructor, GetConstructor returns null and no editor is created, so
			// null is returned. If the created object does not implement
			// IAskShowInfoParameter, the "as" cast gives null. So only value types written as
			// editor classes can produce an editor; for entries such as typeof(bool) or
			// typeof(int), the result is null.
			System.Reflection.ConstructorInfo constructor = mapSetInfosInfos[info].Type.GetConstructor(System.Type.EmptyTypes);
			// Invoke(null) is the call form for a constructor with no parameters. Each call
			// creates a new object and nothing is cached, so two calls for the same option return
			// two separate editors that share no state through this class. An exception thrown
			// inside the editor's constructor reaches the caller wrapped in
			// TargetInvocationException.
			return constructor == null ? null : constructor.Invoke(null) as IAskShowInfoParameter;
		}

		/// <summary>
		/// Ignores its argument and reads neither mapGetInfosInfos nor the array, so it behaves the
		/// same for every get option, listed or not. Unlike the set counterpart, it cannot throw
		/// KeyNotFoundException for an unknown enum value.
		/// </summary>
		public IAskShowInfoParameter CreateAskShowGetInfoParameter(GetInfoEnum info)
		{
			// Callers must handle null from both factories: from this one for every get option,
			// and from CreateAskShowSetInfoParameter whenever the resolved value type offers no
			// editor.
			return null;
		}
	}
}
