namespace ZalviRo.Data.Ddi.Common {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Zur Verfügung stehende Konstanten für Date Direct.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.GuidAttribute("F7B0AB4B-EA85-46e9-9F6C-52EC87878034")]
    public enum SetInfoEnum: uint {
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDI_CPP_SETINFO_AUTO_FORMAT_TO_STANDARD_FORMAT = 31000,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_ISOLATION_LEVEL = 10001,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_NUM_ROWS = 10002,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_MULTI_LINE = 10003,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_WANT_TO_DO_UPDATES = 10004,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_WANT_EXTENDED_SQL_SELECT = 10005,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_WANT_PCS_SQL_SELECT = 10006,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_WANT_LOGON = 10007,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_WANT_THIS_USER = 10008,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIAP4_SETINFO_SYSTEM_CALL = 10009,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7DCC_SETINFO_GET_CONNECTION = 20501,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7DCC_SETINFO_GET_CONNECTION_TIMEOUT = 20502,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7DCC_SETINFO_IGNORE_SECURE_LOGIN = 20503,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_LOAD_WFS = 20500,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_USERID = 20501,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_PASSWORD = 20502,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_DEFINE_PARAMETER = 20503,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_SET_WFS_FROM_INPUT_SQL_LST_PARAMETER = 20504,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_GET_CONNECTION_TIMEOUT = 20505,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_LOAD_WFR = 20506,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_EXPORT_WFR = 20507,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_EXPORT_WFR_2_PDF = 20508,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_EXPORT_WFR2 = 20509,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFS_SETINFO_SET_ALIAS_AND_SQL = 20510,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_LOAD_ITEM = 20700,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_COOKIE = 20701,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_DEFINE_PARAMETER = 20702,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_GET_CONNECTION_TIMEOUT = 20703,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_EXPORT_PDF = 20704,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_EXPORT_HTML = 20705,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_EXPORT_OUTPUT = 20706,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_SET_APPEND_FORMATTED_DATA = 20707,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_GET_SELECTED_FIELDS_FORMAT = 20708,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_PREPARE_LIST_VISION_ITEMS = 20709,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_DELETE_EXPORTED_ITEM_FILES = 20710,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_EXPORT_OUTPUT2 = 20711,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_LOAD_ITEM2 = 20712,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_GET_PARAM_INFO = 20713,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_PREPARE_LIST_VISION_ITEMS_EX = 20714,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDID7WFV_SETINFO_EXPORT_CUBE = 20715,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDRDA_SETINFO_ISOLATION_LEVEL = 10001,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDRDA_SETINFO_MULTI_LINE = 10003,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSM_SETINFO_AUTO_START_DDISRVPR = 10010,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSM_SETINFO_DISABLE_DEFAULT_LOGIN = 10012,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSM_SETINFO_ENABLE_ALTERNATE_CHECK_PROCESSED_NOT_DEAD = 10013,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSS_SETINFO_SYSTEM_CALL = 10009,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSS_SETINFO_REAL_CONFIGURATION_ALIAS = 10011,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSS_SETINFO_DISABLE_DEFAULT_LOGIN = 10012,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSS_SETINFO_FORCE_DEMO_MODE = 10014,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIDSS_SETINFO_WEB_CONNECT_MODE = 10015,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIIP4_SETINFO_SYSTEM_CALL = 10009,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIIP4_SETINFO_REAL_CONFIGURATION_ALIAS = 10011,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIIP4_SETINFO_DISABLE_DEFAULT_LOGIN = 10012,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIIP4_SETINFO_LIST_OBJECTS = 10020,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIODBC_SETINFO_USE_SQLCONNECT = 10010,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIODBC_SETINFO_DISABLE_STANDARD_PARSE_BEHAVIOUR = 10017,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDISEC_SETINFO_NT_AUTHENTICATED = 20600,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDISEC_SETINFO_FORCE_SQLCHECK = 20601,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDISEC_SETINFO_DISABLE_SQLCHECK = 20602,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDISEC_SETINFO_GET_MODEL_PARAMETER_VALUE = 20800,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED = 20600,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIX2DDI_SETINFO_ATTACH_IDDI = 20500,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_DDIX2DDI_SETINFO_ENABLE_THREADID_CHECK = 20520,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_ANSI_MODE_FLAG_EXECDIRECT = 1,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_ANSI_MODE_UNSUPPORTED_FLAGS = 4294967294,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_ODBC_DSN = 1,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_BLOCKING_MODE = 10,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_ISOLATION_LEVEL = 10001,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_MULTI_LINE = 10003,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_SECURE_USERID = 11,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_USE_OS_SECURITY = 12,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_ANSI_MODE = 13,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_QUERY_TIMEOUT = 14,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_FORCE_JOIN_STYLE = 15,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_USERID = 2,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_FORGET_FMI_DDI_HANDLE = 20000,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_CONFIGURATION_HANDLE = 20007,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_FMI_ATTACH_THREAD = 20008,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_FMI_DETACH_THREAD = 20009,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_OAUTH2_AUTHENTICATE = 20012,
        
        /// <summary>
        /// The same code under the name the Power BI driver (048) uses: the configuration name is set,
        /// the OAuth2 sign-in runs and "user TAB refresh token" is kept for GetInfo 20012.
        /// </summary>
        SetInfoTypeTABRefreshTokenAfterOAuth2Authentication = MI_SETINFO_OAUTH2_AUTHENTICATE,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_PASSWORD = 3,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_SQLFUNC = 4,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_TABLES_FOR_RELATIONS = 42,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_CONFIG_OBJECT = 43,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_REFRESH_INTERNAL_DATA = 44,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_CANCEL_QUERY = 45,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_PREPARE_FOR_ASYNC_FIRSTDATA = 46,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_DATABASE_NAME = 5,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_FORCEBLOCKINGWAIT = 6,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_QUIET_MODE = 7,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_NULL_MARKER_ALLOWED = 9,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_CLIENT_PROCESS_ID = 49,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_CLIENT_THREAD_ID = 50,
        
        /// <summary>
        /// Konstante für Date Direct.
        /// </summary>
        MI_SETINFO_HWND = 51,

        /// <summary>
        /// 107: asks a driver that supports it (MI_DDI_MDK_SUPPORT) for the alter-stack notification; code not known from any part.
        /// </summary>
        MI_BS_SETINFO_NOTIFY_ALTER_STACK = 20691,
    }
}
