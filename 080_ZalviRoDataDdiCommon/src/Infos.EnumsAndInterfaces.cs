using ZalviRo.dordelix;

namespace ZalviRo.Data.Ddi.Common
{
    using System;
    using System.Runtime.InteropServices;
    using ZalviRo.Core.Win32;

    #region GetInfoEnum
    /// <summary>
    /// typedef enum
    /// </summary>
    [ComVisible(true)] // View class in IDE
    [Guid("0B7FF323-9004-40ae-8ABC-1427C62CA021")]
    public enum GetInfoEnum : uint {
        // shared by all providers
        MI_GETINFO_SETLOGON_CAPABILITY = 20000,
        /// <summary>
        /// Codes 20000 and up are shared by all providers, so a provider-specific code must not
        /// reuse this range.
        /// </summary>
        MI_GETINFO_SEPARATOR = 20001,
        MI_GETINFO_REAL_DDI_HANDLE = 20002,
        MI_GETINFO_DELIMITOR = 20003,
        MI_GETINFO_SMALL_PARSER_FORMS_COUNT = 20004,
        MI_GETINFO_SMALL_PARSER_ONE_FORM = 20005,
        MI_GETINFO_INTERFACE_FUNCTIONS_HANDLE = 20006,
        MI_GETINFO_CONFIGURATION_HANDLE = 20007,
        MI_GETINFO_SMALL_PARSER_ESCAPE_CHAR = 20008,
        MI_GETINFO_INTERFACE_FUNCTIONS_IN_STRING = 20009,
        MI_GETINFO_INTERFACE_FUNCTIONS_IN_STRING2 = 20010,
        MI_GETINFO_INTERFACE_FUNCTIONS_IN_BSTR = 20011,
        MI_GETINFO_OAUTH2_REFRESH_TOKEN = 20012,

        // magical infos with reserved indexes...
        MI_GETINFO_CURSOR_NAME = 1, // cur.., must be supported by all providers
        /// <summary>
        /// Low codes are reserved indexes. Some of them, such as cursor name and SQL code, must be
        /// answered by every provider.
        /// </summary>
        MI_GETINFO_SQLCODE = 10, // cur.., must be supported by all providers
        MI_GETINFO_SPOOLER_NAME = 11, // DooweyDi, spooler name of the provider
        MI_GETINFO_OUTPUT_CREATOR = 12, // DooweyDi, object that created the current output
        MI_GETINFO_CONNECTED = 13, // if created for direct call and not Di-based
        MI_GETINFO_NON_MI_CONNECTION = 14, // if created for direct call and not Di-based
        MI_GETINFO_SERVER_NAME = 15, // if created for direct call and not Di-based
        MI_GETINFO_CONNECTED_WITH_RUNCOMMAND = 16, // if created for direct call and not Di-based
        MI_GETINFO_USES_FMI_HELPER = 17, // if created for direct call and not Di-based
        MI_GETINFO_DDI_ID = 18, // if created for direct call and not Di-based
        MI_GETINFO_PARSE_TABLES_NAME = 19, // sql ws... tables need a name
        MI_GETINFO_LIKE_DELIMITERS_IN_OBJECT_NAME = 20, // got2ddi
        MI_GETINFO_REMOTE_DDI_ID = 21,
        MI_GETINFO_PING_SERVER = 50,
        /// <summary>
        /// Values 0 and 1 are results of the ping request, not requests themselves. This is why 0
        /// and 1 also alias other members of this enum.
        /// </summary>
        MI_GETINFO_INFOS_PING_SERVER_FAILED = 0,
        MI_GETINFO_INFOS_PING_SERVER_SUCCESS = 1,
        MI_GETINFO_INFOS_MORE_RESULTS = 51,

        // DDI-specific numbers
        // DdiAP4
        MI_DDIAP4_GETINFO_CONNECTED_WITH_SQL400 = 10001,
        /// <summary>
        /// Provider-specific codes overlap on purpose: 10001 means something different for each
        /// provider. The provider ID has to be known before a code in this range can be
        /// interpreted.
        /// </summary>
        MI_DDIAP4_GETINFO_DATE_FORMAT = 10002,
        MI_DDIAP4_GETINFO_STF_SELECT_MODE = 10003,
        // DdiIP4
        MI_DDIIP4_GETINFO_DATE_FORMAT = 10001,
        MI_DDIIP4_GETINFO_D7TABLES = 10002,
        MI_DDIIP4_GETINFO_DBXLIB = 10012,
        MI_DDIIP4_GETINFO_DBXFIL = 10013,
        MI_DDIIP4_GETINFO_DBXLFI = 10014,
        // DdiODBC
        MI_DDIODBC_GETINFO_DBC = 10001,
        MI_DDIODBC_GETINFO_ENV = 10002,
        MI_DDIODBC_GETINFO_HAS_STANDARD_PARSE_BEHAVIOUR = 10016,
        // DDITD
        MI_DDITD_GETINFO_SERVER_VERSION = 11000,
        // DDIDSS
        MI_GETINFO_DDIDSS_DATE_FORMAT = 10001, // dds
        MI_GETINFO_DDIDSS_TIME_FORMAT = 10002,
        MI_GETINFO_DDIDSS_TIMESTAMP_FORMAT = 10003,
        MI_GETINFO_DDIDSS_DATE_LIKE_NUM = 10004,
        MI_GETINFO_DDIDSS_STDDEV_SYNTAX = 10005,
        MI_GETINFO_DDIDSS_STDDEVP_SYNTAX = 10006,
        MI_GETINFO_DDIDSS_VAR_SYNTAX = 10007,
        MI_GETINFO_DDIDSS_VARP_SYNTAX = 10008,
        MI_GETINFO_DDIDSS_SEPARATORS = 10009,
        MI_DDIDSS_GETINFO_AS400_DATE_FORMAT = 22000,
        MI_DDIDSS_GETINFO_CONNECT_SERVER_VERSION = 22001,
        MI_DDIDSS_GETINFO_CHECK_CURRENT_CONNECTION = 22002,
        // DdiRDA
        MI_DDIDRDA_GETINFO_SERVER_RELEASE = 10001,
        // DDISLY
        MI_GETINFO_DDISLY_NEXT_SEPARATOR = 10001,
        // DdiQRY
        MI_GETINFO_OPTIMIZE_PREP = 3, // Qry
        MI_GETINFO_NULLABLE_FLAG_IN_COLUMNS = 2, // Qry
        MI_GETINFO_USERID = 4, // Qry ... USERID is an original name it is Userid  in the ZalviRo.host and ZalviRo.ggotools.Tel.Core .CTelex.Host components !!
        MI_GETINFO_SECURITY_ERROR = 5, // Qry... SECURITY_ERROR is an original name it is SecurityError  in the ZalviRo.host and ZalviRo.ggotools.Tel.Core .CTelex.Host components !!
        MI_GETINFO_NULLABLE_FLAG_IN_DESCRIBE = 6, // Qry
        MI_GETINFO_DESCRIBE_ERROR = 7, // Qry
        MI_GETINFO_HAS_DATABASE_LEVEL_IN_TABLE_NAME = 8, // Qry
        MI_GETINFO_NATIVE_TYPES = 9, // Qry
        MI_GETINFO_FCT_FILE = 26, // Qry (source: QueryHelpers.m4i)
        MI_GETINFO_DESCRIBE_FIRSTDATA_ERROR = 27, // Qry (source: QueryHelpers.m4i)
        MI_GETINFO_CONFIGURATION_NAME = 28, // Qry (source: WkspRunner.m4i)
        // DDIX2DDI
        MI_DDIX2DDI_GETINFO_ATTACHED_IDDI = 20504,
        // CDsQrForSQL
        MI_GETINFO_INFOS_FOR_IDdiProviderForCancelQuery = 46,
        MI_GETINFO_STRING_FOR_CANCEL_QUERY = 45,
        MI_GETINFO_DATABASE_NAME = 40, // database name in the IDdiProvider
        MI_GETINFO_OLEDB_CONNECTION_STRING = 41, // OLE DB connection string in the IDdiProvider
        MI_GETINFO_RELATIONS = 42, // "table[;table]": list of tables used in queries
        MI_GETINFO_UNION_SYNTAX = 36, // "union" for EConnect, "union all" for SQL-3, ...
        MI_GETINFO_UNION_ALL_SYNTAX = 37, // "union all" for EConnect, "union all" for SQL-3, ...
        MI_GETINFO_INTERSECT_SYNTAX = 38, // "intersect" for EConnect, "intersect" for SQL-3, ...
        MI_GETINFO_MINUS_SYNTAX = 39, // "except" for EConnect, "minus" for SQL-3 !!!, ...
        MI_GETINFO_DATE_FORMAT = 22, // "YYYY-MM-DD"...
        MI_GETINFO_TIME_FORMAT = 23, // "HH.MM.SS"...
        MI_GETINFO_TIMESTAMP_FORMAT = 24, // "YYYY-MM-DD-HH.MM.SS.NNNNNN"...
        MI_GETINFO_DATE_LIKE_NUM = 25, // 3.14159 or 0x123456...
        MI_GETINFO_STDEV_SYNTAX = 29, // StdDev(X/2)+StdDev(Y) = Max, ...
        MI_GETINFO_STDEVP_SYNTAX = 30, // StdDev(X/2)+StdDev(Y) = Max, ...
        MI_GETINFO_VAR_SYNTAX = 31, // Variance(X/2)+Variance(Y) = Max, ...
        MI_GETINFO_VARP_SYNTAX = 32, // Variance(X/2)+Variance(Y) = Max, ...
        MI_GETINFO_FMI_ID = 33, // FMI sql syntax => true, or ODBC type of DBMS
        MI_GETINFO_I_WANT_TOPLAY_WITH_SQL = 34, // get back query clause text => 1
        MI_GETINFO_DDI_FUNCTIONS = 35, // query clause in same text
        MI_GETINFO_DDIDICO_GET_DLL_NAME = 10001, // name of AS400 DLL with physical infos
        MI_GETINFO_DDIDICO_GET_SERVER_NAME = 10002, // name of AS400 implementation directory of the suffix-name (nominal name)
        MI_GETINFO_DDIDICO_INTERFACE_NAME = 10003, // name of AS400 implementation directory (physical name)
        MI_DDISEC_GETINFO_EXTERNALLY_AUTHENTICATED = 20600,
        /// <summary>
        /// Shares the value 20600 with the member above. An enum name lookup such as ToString will
        /// return only one of the two names.
        /// </summary>
        MI_DDISEC_GETINFO_NT_AUTHENTICATED = 20600,
        MI_DDISEC_GETINFO_GET_MODEL_PARAMETER_VALUE = 20800,
        MI_DDI_MDK_SUPPORT = 20690, // 107: 1 when the driver supports the alter-stack notification; code not known from any part
        MI_ACTIVE_DDI_GETINFO_DDISRV_DDI_CONNECTION_INFOS = 30000, // FileMgt
        MI_ACTIVE_DDI_GETINFO_GET_IFCF = 30001, // FileMgt
        MI_DDID7DCC_GETINFO_PASSWORD = 20500,
        /// <summary>
        /// Shares 20500 with the D7DCC password code, so only the provider distinguishes the two.
        /// </summary>
        MI_DDID7WFS_GETINFO_PARAMETERS_ARRAY = 20500,
        // FRMID7WS
        MI_DDID7WFS_GETINFO_GET_PARAMETER_INPUT_LST_VALUES = 20501,
        MI_DDID7WFS_GETINFO_GET_CD7WFS_REFERENCE = 20502,
        MI_DDID7WFS_GETINFO_GET_CONFIG16 = 20503,
        MI_GETINFO_GET_OAUTH2_ACCESS_TOKEN = 52,
        MI_SLEEPING_DDI_THREADS_GETINFO_DEMO_FLAG = 31000, // CSDataSource
        MI_DDISQL_GETINFO_NATIVECLIENT_VERSION = 22500, // CSDataSource
        MI_DDIWEBSERVICES_GETINFO_IS_SAP = 21000, // TabularData
        MI_TABULARDATA_GETINFO_EXPORTED_TABLES = 23000, // Exported Tables 
        //end of DDIs specific
    }

    #endregion

    #region GetSetInfoEnum
    [ComVisible(true)] // View class in IDE
    [Guid("FDB6D8F9-7F69-4E20-80C0-9423E69DC00D")]
    [Flags]
    public enum InfoFlagsEnum : int {
        Zero = 0, 
        HGlobal = 0x00001, 
        ComInterface = 0x00002, 
        Pointer = 0x00004, 

        /// <summary>
        /// High bits are kept apart from the transport bits so that they can be combined with them.
        /// </summary>
        Internal = 0x4000, // infos handling within Di
        Obsolete = 0x8000  // obsolete infos
    }

    #endregion

    #region IAskShowGetSetInfoParameter
    [ComVisible(true)] // View class in IDE
    [Guid("9E3FD5AC-F6F6-427a-8009-FD0FEF90575B")]
    public interface IAskShowInfoParameter {
        /// <summary>
        /// Returns false when no value is obtained. The reserved out parameter is set, but nothing
        /// in these files uses it.
        /// </summary>
        bool Ask(IntPtr hwnd, string title, out object value, out uint reserved, object extra);
        void Show(object value, IntPtr hwnd, string title, object extra);
    }
    #endregion

    #region IInfosInfos
    [ComVisible(true)] // View class in IDE
    [Guid("8AAC75E8-9CAF-4353-B883-B5C23BC647BB")]
    public interface IInfosInfos {
        string InfoName { get; }
        DdiConnectionInfos.DdiIds DdiId { get; }
        string DdiIdName { get; }
        Type Type { get; }
        string Comment { get; }
        InfoFlagsEnum Flags { get; }
        string FlagsNames { get; }
    }

    [ComVisible(true)] // View class in IDE
    [Guid("CB5C10A3-0ABF-44cf-8974-8F211F606D67")]
    public interface IGetInfosInfos : IInfosInfos {
        /// <summary>
        /// This redeclares the inherited members, which hides them in C#. Implementers must satisfy
        /// both declarations, often through explicit implementation.
        /// </summary>
        string InfoName { get; }
        DdiConnectionInfos.DdiIds DdiId { get; }
        string DdiIdName { get; }
        Type Type { get; }
        string Comment { get; }
        InfoFlagsEnum Flags { get; }
        string FlagsNames { get; }
        /// <summary>
        /// This ties the description to one concrete code. Because codes overlap between providers,
        /// it must be read together with DdiId.
        /// </summary>
        GetInfoEnum Info { get; } // coupling with concrete constant eg.: GetInfoEnum.MI_GETINFO_CURSOR_NAME
    }

    [ComVisible(true)] // View class in IDE
    [Guid("163C40CD-5E81-4d0a-8D7E-49521BD55E7C")]
    public interface ISetInfosInfos : IInfosInfos {
        string InfoName { get; }
        DdiConnectionInfos.DdiIds DdiId { get; }
        string DdiIdName { get; }
        Type Type { get; }
        string Comment { get; }
        InfoFlagsEnum Flags { get; }
        string FlagsNames { get; }
        SetInfoEnum Info { get; } // coupling with concrete constant eg.: SetInfoEnum.MI_SETINFO_CURSOR_NAME
    }
    #endregion

    #region IInfos
    [ComVisible(true)] // View class in IDE
    [Guid("1ACAC57E-832E-498b-A33F-674768DEBD74")]
    public interface IInfos {
        ISetInfosInfos[] SetInfosInfos { get; }
        IGetInfosInfos[] GetInfosInfos { get; }
        /// <summary>
        /// Creates a parameter editor for a single set-info code.
        /// </summary>
        IAskShowInfoParameter CreateAskShowSetInfoParameter(SetInfoEnum info);
        IAskShowInfoParameter CreateAskShowGetInfoParameter(GetInfoEnum info);
    }
    #endregion
}
