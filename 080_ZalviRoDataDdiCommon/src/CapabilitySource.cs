/*
 * Records what a data source driver can do as twenty-three 32-bit [Flags] words. There is a
 * summary word plus one detail word per area, from DDL and privileges through operators,
 * functions, joins, transactions and the system catalog. The class exposes one read/write property
 * per word, and callers combine and test bits with |, & and HasFlag. Clear zeroes every word. The
 * constructor calls Clear and then switches on a default set covering queries, WHERE, logical and
 * arithmetic operators, aggregates and left/right outer joins.
 */
namespace ZalviRo.Data.Ddi.Common
{
    using System;
    using System.Linq;

    public class CapabilitySource
    {
        /// <summary>
        /// The twenty-two CAPABLE_ bits, from 0x80000000 down to 0x00000400, follow the order of
        /// the detail enums below, so CAPABLE_DDL goes with Data_defn and CAPABLE_SPECIFIC with
        /// Specific. The constructor sets the matching summary bit for each detail word it fills.
        /// For example, queries plus WHERE alone give 0x04000000 | 0x01000000 = 0x05000000.
        /// </summary>
        [Flags]
        public enum Summary : UInt32
        {
            /// <summary>
            /// Every enum has a Zero member, the empty set that Clear assigns. HasFlag(Zero) is
            /// true for any value, so test for no bits with == Zero instead.
            /// </summary>
            Zero = 0,
            /// <summary>
            /// 0x80000000 exceeds int.MaxValue, which is why each enum here is based on UInt32. A
            /// word cast to int turns negative whenever its top bit is set.
            /// </summary>
            CAPABLE_DDL = 0x80000000,
            CAPABLE_PRIV = 0x40000000,
            CAPABLE_FETCH = 0x20000000,
            CAPABLE_UPDATE = 0x10000000,
            CAPABLE_LONG = 0x08000000,
            CAPABLE_QUERY = 0x04000000,
            CAPABLE_ROWID = 0x02000000,
            CAPABLE_WHERE = 0x01000000,
            CAPABLE_LOGIC = 0x00800000,
            CAPABLE_ARITH = 0x00400000,
            CAPABLE_SCALAR = 0x00200000,
            CAPABLE_MATH = 0x00100000,
            CAPABLE_STRING = 0x00080000,
            CAPABLE_DATE = 0x00040000,
            CAPABLE_FINANCIAL = 0x00020000,
            CAPABLE_SUBQUERY = 0x00010000,
            CAPABLE_AGGR = 0x00008000,
            CAPABLE_SET = 0x00004000,
            CAPABLE_STMT = 0x00002000,
            CAPABLE_CC = 0x00001000,
            CAPABLE_SYSCAT = 0x00000800,
            CAPABLE_SPECIFIC = 0x00000400,
            /// <summary>The driver's result rows may be sorted by the host the standard way (048).</summary>
            DDI_SUM_SORT_STANDARD = 0x00000200,
            /// <summary>The driver reports table sizes (109); next free bit.</summary>
            supSummarySizes = 0x00000100,
        }

        /// <summary>
        /// Twenty-five DDL bits run from 0x80000000 down to 0x00000080; bits 0x40 to 0x01 carry no
        /// member.
        /// </summary>
        [Flags]
        public enum Data_defn : UInt32
        {
            Zero = 0,
            DDL_TBL_CREATE = 0x80000000,
            DDL_TBL_RENAME = 0x40000000,
            DDL_TBL_DROP = 0x20000000,
            DDL_COL_ADD = 0x10000000,
            DDL_COL_DROP = 0x08000000,
            DDL_COL_RENAME = 0x04000000,
            DDL_COL_NULL = 0x02000000,
            DDL_COL_LEN = 0x01000000,
            DDL_INDEX_ASC = 0x00800000,
            DDL_INDEX_DESC = 0x00400000,
            DDL_INDEX_MULT = 0x00200000,
            DDL_INDEX_A_D = 0x00100000,
            DDL_INDEX_UNIQUE = 0x00080000,
            DDL_INDEX_EXPR = 0x00040000,
            DDL_INDEX_DROP = 0x00020000,
            DDL_VIEW_CREATE = 0x00010000,
            DDL_VIEW_CHECK = 0x00008000,
            DDL_VIEW_DROP = 0x00004000,
            DDL_SYN_CREATE = 0x00002000,
            DDL_SYN_PUBLIC = 0x00001000,
            DDL_SYN_DROP = 0x00000800,
            DDL_COMMENT_COL = 0x00000400,
            DDL_COMMENT_TBL = 0x00000200,
            DDL_LABEL_COL = 0x00000100,
            DDL_LABEL_TBL = 0x00000080,
        }

        /// <summary>
        /// Twelve grant bits fill the top positions, followed by two revoke bits at 0x00080000 and
        /// 0x00040000. The constructor sets none of them and leaves CAPABLE_PRIV clear.
        /// </summary>
        [Flags]
        public enum Privileges : UInt32
        {
            Zero = 0,
            PRIV_GRANT_SELECT = 0x80000000,
            PRIV_GRANT_INSERT = 0x40000000,
            PRIV_GRANT_DELETE = 0x20000000,
            PRIV_GRANT_UPDATE = 0x10000000,
            PRIV_GRANT_INDEX = 0x08000000,
            PRIV_GRANT_ALTER = 0x04000000,
            PRIV_GRANT_PUBLIC = 0x02000000,
            PRIV_GRANT_GRANT = 0x01000000,
            PRIV_GRANT_COLS = 0x00800000,
            PRIV_GRANT_DBA = 0x00400000,
            PRIV_GRANT_RES = 0x00200000,
            PRIV_GRANT_CONN = 0x00100000,
            PRIV_REVOKE_TBL = 0x00080000,
            PRIV_REVOKE_DBA = 0x00040000,
        }

        [Flags]
        public enum Fetch_orient : UInt32
        {
            Zero = 0,
            FETCH_SAME = 0x80000000,
            FETCH_PREV = 0x40000000,
            FETCH_FIRST = 0x20000000,
            FETCH_LAST = 0x10000000,
            FETCH_RELATIVE = 0x08000000,
            FETCH_ABSOLUTE = 0x04000000,
            FETCH_ASYNCH = 0x02000000,
        }

        [Flags]
        public enum Data_update : UInt32
        {
            Zero = 0,
            DELETE_POSITION = 0x80000000,
            DELETE_SEARCH = 0x40000000,
            UPDATE_POSITION = 0x20000000,
            UPDATE_SEARCH = 0x10000000,
            INSERT_VALUES = 0x08000000,
            INSERT_QUERY = 0x04000000,
            OPEN_TABLE = 0x02000000,
            CLOSE_TABLE = 0x01000000,
            INSERT_VALUE_EXP = 0x00800000,
            RETURNS_NRECS = 0x00400000,
        }

        [Flags]
        public enum Long_data : UInt32
        {
            Zero = 0,
            DATA_READ_LONG = 0x80000000,
            DATA_WRITE_LONG = 0x40000000,
            DATA_LENGTH_LONG = 0x20000000,
            DATA_SEEK_LONG = 0x10000000,
            DATA_MULT_LONG = 0x08000000,
            DATA_UPDATE_LONG = 0x04000000,
        }

        [Flags]
        public enum Query : UInt32
        {
            Zero = 0,
            QUERY_BREAK = 0x80000000,
            QUERY_JOIN = 0x40000000,
            QUERY_WHERE = 0x20000000,
            QUERY_GROUP = 0x10000000,
            QUERY_HAVING = 0x08000000,
            QUERY_ORDER = 0x04000000,
            QUERY_FOR_UPDATE = 0x02000000,
            QUERY_ALIAS = 0x01000000,
            QUERY_EXPRESSIONS = 0x00800000,
            QUERY_GROUP_NUM = 0x00400000,
            QUERY_ORDER_NUM = 0x00200000,
            QUERY_GROUP_ARITH = 0x00100000,
            QUERY_NO_TOP = 0x00080000,
            QUERY_NO_TOP_PERCENT = 0x00040000,
            QUERY_NO_FIELD_ALIAS = 0x00020000,
        }

        [Flags]
        public enum Row_id : UInt32
        {
            Zero = 0,
            ROWID_FETCH = 0x80000000,
            ROWID_IN_VIEW = 0x40000000,
            ROWID_CHG_ON_UPD = 0x20000000,
        }

        [Flags]
        public enum Where : UInt32
        {
            Zero = 0,
            WHERE_OPERATOR = 0x80000000,
            WHERE_COLUMN = 0x40000000,
            WHERE_DATA = 0x20000000,
            WHERE_PARAMETER = 0x10000000,
            WHERE_QUERY = 0x08000000,
            WHERE_NULL = 0x04000000,
        }

        /// <summary>
        /// CapabilityField.logical uses this same enum, so a field mask and the source word combine
        /// directly. For example, the field default 0xD0000000 &amp; the constructor's 0xFFF00000
        /// keeps all three of the field's bits.
        /// </summary>
        [Flags]
        public enum Logical : UInt32
        {
            Zero = 0,
            LOGIC_AND = 0x80000000,
            LOGIC_OR = 0x40000000,
            LOGIC_NOT = 0x20000000,
            LOGIC_EQ = 0x10000000,
            LOGIC_NEQ = 0x08000000,
            LOGIC_LT = 0x04000000,
            LOGIC_GT = 0x02000000,
            LOGIC_LTE = 0x01000000,
            LOGIC_GTE = 0x00800000,
            LOGIC_BETWEEN = 0x00400000,
            LOGIC_IN_LIST = 0x00200000,
            LOGIC_LIKE = 0x00100000,
            LOGIC_LIKE_ESC = 0x00080000,
            LOGIC_IS_NULL = 0x00040000,
            LOGIC_LIKE_NO_EXPR = 0x00020000,
        }

        [Flags]
        public enum Arith_ops : UInt32
        {
            Zero = 0,
            ARITH_PLUS = 0x80000000,
            ARITH_MINUS = 0x40000000,
            ARITH_TIMES = 0x20000000,
            ARITH_DIV = 0x10000000,
            ARITH_POS = 0x08000000,
            ARITH_NEG = 0x04000000,
            ARITH_POWER = 0x02000000,
        }

        /// <summary>
        /// STRING_CAT is a scalar-word bit, not a String_ops one. Bits 0x20000000 to 0x08000000
        /// have no member, so the value after SCALAR_USERID is SCALAR_IF at 0x04000000.
        /// </summary>
        [Flags]
        public enum Scalar_ops : UInt32
        {
            Zero = 0,
            STRING_CAT = 0x80000000,
            SCALAR_USERID = 0x40000000,
            SCALAR_IF = 0x04000000,
            SCALAR_CHOOSE = 0x02000000,
            SCALAR_COMMA = 0x01000000,
            SCALAR_EXTENDED = 0x00800000,
        }

        [Flags]
        public enum Math_ops : UInt32
        {
            Zero = 0,
            MATH_ACOS = 0x80000000,
            MATH_ASIN = 0x40000000,
            MATH_ATAN = 0x20000000,
            MATH_ATAN2 = 0x10000000,
            MATH_COS = 0x08000000,
            MATH_EXP = 0x04000000,
            MATH_INT = 0x02000000,
            MATH_LN = 0x01000000,
            MATH_LOG = 0x00800000,
            MATH_MOD = 0x00400000,
            MATH_PI = 0x00200000,
            MATH_ROUND = 0x00100000,
            MATH_SIN = 0x00080000,
            MATH_SQRT = 0x00040000,
            MATH_TAN = 0x00020000,
            MATH_ABS = 0x00010000,
        }

        [Flags]
        public enum String_ops : UInt32
        {
            Zero = 0,
            STRING_FIND = 0x80000000,
            STRING_LEFT = 0x40000000,
            STRING_MID = 0x20000000,
            STRING_RIGHT = 0x10000000,
            STRING_LENGTH = 0x08000000,
            STRING_LOWER = 0x04000000,
            STRING_UPPER = 0x02000000,
            STRING_PROPER = 0x01000000,
            STRING_TRIM = 0x00800000,
            STRING_REPEAT = 0x00400000,
            STRING_REPLACE = 0x00200000,
            STRING_EXACT = 0x00100000,
            STRING_VALUE = 0x00080000,
            STRING_STRING = 0x00040000,
            STRING_CODE = 0x00020000,
            STRING_CHAR = 0x00010000,
        }

        /// <summary>
        /// Bit 0x00040000 has no member, so DATE_WEEKBEG sits two positions below DATE_QUARTER. The
        /// lowest bit used is DATE_TIMEZONE at 0x00000400.
        /// </summary>
        [Flags]
        public enum Date_ops : UInt32
        {
            Zero = 0,
            DATE_CREATE = 0x80000000,
            DATE_DAY = 0x40000000,
            DATE_MONTH = 0x20000000,
            DATE_YEAR = 0x10000000,
            DATE_NOW = 0x08000000,
            DATE_TODAY = 0x04000000,
            DATE_TIME = 0x02000000,
            DATE_HOUR = 0x01000000,
            DATE_MINUTE = 0x00800000,
            DATE_SECOND = 0x00400000,
            DATE_CLOCK = 0x00200000,
            DATE_WEEKDAY = 0x00100000,
            DATE_QUARTER = 0x00080000,
            DATE_WEEKBEG = 0x00020000,
            DATE_MONTHBEG = 0x00010000,
            DATE_QUARTERBEG = 0x00008000,
            DATE_YEARBEG = 0x00004000,
            DATE_DATEVAL = 0x00002000,
            DATE_TIMEVAL = 0x00001000,
            DATE_ADD = 0x00000800,
            DATE_TIMEZONE = 0x00000400,
        }

        [Flags]
        public enum Financial_ops : UInt32
        {
            Zero = 0,
            FINANCIAL_CTERM = 0x80000000,
            FINANCIAL_FV = 0x40000000,
            FINANCIAL_PMT = 0x20000000,
            FINANCIAL_PV = 0x10000000,
            FINANCIAL_RATE = 0x08000000,
            FINANCIAL_SLN = 0x04000000,
            FINANCIAL_SYD = 0x02000000,
            FINANCIAL_TERM = 0x01000000,
            FINANCIAL_VDB = 0x00800000,
        }

        /// <summary>
        /// Its QUERY_ names are separate from those in Query. QUERY_EXISTS is 0x40000000, the same
        /// number as Query.QUERY_JOIN, so a value cast from one enum to the other changes meaning.
        /// </summary>
        [Flags]
        public enum Subquery_ops : UInt32
        {
            Zero = 0,
            QUERY_IN_SEARCH = 0x80000000,
            QUERY_EXISTS = 0x40000000,
            QUERY_ALL = 0x20000000,
            QUERY_ANY = 0x10000000,
        }

        /// <summary>
        /// AGGR_HAS_DISTINCT (0x00040000) and AGGR_DISTINCT (0x00200000) are different bits, so
        /// setting one does not imply the other; the constructor sets only the former.
        /// </summary>
        [Flags]
        public enum Aggregation_ops : UInt32
        {
            Zero = 0,
            AGGR_MIN = 0x80000000,
            AGGR_MAX = 0x40000000,
            AGGR_COUNT_COL = 0x20000000,
            AGGR_COUNT_STAR = 0x10000000,
            AGGR_AVG = 0x08000000,
            AGGR_SUM = 0x04000000,
            AGGR_STD = 0x02000000,
            AGGR_SSTD = 0x01000000,
            AGGR_VAR = 0x00800000,
            AGGR_SVAR = 0x00400000,
            AGGR_DISTINCT = 0x00200000,
            AGGR_COUNT_DISTINCT_COL = 0x00100000,
            AGGR_COUNT_ALL_COL = 0x00080000,
            AGGR_HAS_DISTINCT = 0x00040000,
            /// <summary>Aggregation node and separate export headers of the Power BI driver (048).</summary>
            DDI_AGG_AGG_NODE = 0x00020000,
            DDI_AGG_EXPORTED_SEPARATE_HEADERS = 0x00010000,
            /// <summary>The BigQuery driver's names (109): DISTINCT is AGGR_DISTINCT; functions in WHERE on the next free bit.</summary>
            aopDistinct = AGGR_DISTINCT,
            aopFunctionWhere = 0x00008000,
        }

        /// <summary>
        /// The bits fall into three bands: set and join operations from 0x80000000 to 0x00800000,
        /// one outer-join syntax bit per style inside SET_OUTER_JOIN_STYLE_MASK, and driver flags
        /// at 0x00000800 and below. In the low band a bit has no single meaning. Testing 0x00000010
        /// is true for stop_on_error, SET_OP_NUM_CAST,
        /// DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_OPEN_CRITERIA and sopWhereInSubset alike, so
        /// which flag is meant depends on the driver that set it.
        /// </summary>
        [Flags]
        public enum Set_ops : UInt32
        {
            Zero = 0,
            /// <summary>
            /// Driver flags below the join-style range (as the wildcard and rTrim flags): the host stops
            /// a run at the first failing statement; dates compared with SQL Server 7 go as varchar.
            /// </summary>
            stop_on_error = 0x00000010,
            mssql7_auto_convert_date_to_varchar = 0x00000008,
            SET_INTERSECT = 0x80000000,
            SET_UNION = 0x40000000,
            SET_EXCEPT = 0x20000000,
            SET_PRESERVE_BOTH = 0x10000000,
            SET_PRESERVE_LEFT = 0x08000000,
            SET_PRESERVE_RIGHT = 0x04000000,
            SET_CASCADE = 0x02000000,
            SET_DONT_LIKE_RIGHT_JOINS = 0x01000000,
            SET_INNER_JOIN_IN_WHERE = 0x00800000,
            SET_OUTER_JOIN_STYLE_SQL400V2 = 0x00100000,
            SET_OUTER_JOIN_STYLE_SQL400 = 0x00080000,
            SET_OUTER_JOIN_STYLE_PCSSQL = 0x00040000,
            SET_OUTER_JOIN_STYLE_LOCALDB = 0x00020000,
            SET_OUTER_JOIN_STYLE_ORACLE = 0x00010000,
            SET_OUTER_JOIN_STYLE_SQLSERVER = 0x00008000,
            SET_OUTER_JOIN_STYLE_PROGRESS = 0x00004000,
            SET_OUTER_JOIN_STYLE_DICO = 0x00002000,
            SET_OUTER_JOIN_STYLE_BIGQUERY = 0x00001000,
            /// <summary>
            /// 0x007ff000 covers bits 0x00400000 down to 0x00001000. The nine styles use 0x00100000
            /// to 0x00001000, the top two mask bits have no member, and SET_INNER_JOIN_IN_WHERE,
            /// one bit above, falls outside the mask. Masking the constructor's word 0x1C020000
            /// gives 0x00020000, which is SET_OUTER_JOIN_STYLE_LOCALDB. A word with two style bits
            /// masks to a value equal to no single style.
            /// </summary>
            SET_OUTER_JOIN_STYLE_MASK = 0x007ff000,
            /// <summary>
            /// Driver flags below the join-style range: the host filters table/column listings with
            /// wildcards itself unless the driver sets the first two; rTrim asks it to trim trailing blanks.
            /// </summary>
            /// <summary>
            /// The host may cast numbers in the SQL it sends; in the date mode it writes dates as plain
            /// numbers (no format) compared with LIKE.
            /// </summary>
            SET_OP_NUM_CAST = 0x00000010,
            SET_OP_NUM_CAST_MODE_DATE_NO_FORMAT_LIKE = 0x00000008,
            wildcard_filter_get_catalog = 0x00000004,
            /// <summary>
            /// wildcard_filter_get_column (0x2) and rTrim (0x1) are the only low-band bits that no
            /// other single flag reuses. 0x4 is also sopReturnExecutedSqlInGeneralQuery.
            /// </summary>
            wildcard_filter_get_column = 0x00000002,
            rTrim = 0x00000001,
            /// <summary>
            /// Flags of the Power BI driver (048), on the free bits below the join-style range; like the
            /// pairs above, the last ones share a bit with another driver's flag. TABLE_WILDCARDS: the
            /// driver filters its table listings by wildcards itself.
            /// </summary>
            DDI_SET_OP_READS_SELECT_RETURNS_DDI_DATA = 0x00000800,
            DDI_SET_OP_INTEGRATION_TABLE_NAMING_OVERLOAD = 0x00000400,
            DDI_SET_OP_SUMMARY_SQL_WITHOUT_FROM = 0x00000200,
            DDI_SET_OP_SUMMARY_SQL_WITHOUT_BASE_TABLE = 0x00000100,
            DDI_SET_OP_EXPORT_SELECT_LIST = 0x00000080,
            DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_STATISTICS = 0x00000040,
            DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_ROWCOUNT = 0x00000020,
            DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_OPEN_CRITERIA = 0x00000010,
            DDI_SET_OP_SUMMARY_SQL_WHERE = 0x00000008,
            /// <summary>
            /// This is a combination rather than a new bit: 0x4 | 0x2 = 0x6.
            /// HasFlag(DDI_SET_OP_TABLE_WILDCARDS) is true only when both wildcard flags are set,
            /// and setting it sets both.
            /// </summary>
            DDI_SET_OP_TABLE_WILDCARDS = wildcard_filter_get_catalog | wildcard_filter_get_column,
            /// <summary>
            /// Functions of the ADOMD driver (099), on bits of 048's flags: the driver keeps sessions;
            /// it runs statements through ExecDirect.
            /// </summary>
            CAP_FN_SESSION = 0x00000200,
            /// <summary>
            /// 0x00000100 is also DDI_SET_OP_SUMMARY_SQL_WITHOUT_BASE_TABLE and
            /// sopMakeJunctionTable. Likewise, CAP_FN_SESSION's 0x00000200 is also
            /// DDI_SET_OP_SUMMARY_SQL_WITHOUT_FROM and sopDeleteColumn.
            /// </summary>
            CAP_FN_EXECDIRECT = 0x00000100,
            /// <summary>
            /// Flags of the BigQuery driver (109): no bit is free, so like 048's and 099's they take the
            /// bits below the join-style range from the top, in the order the driver lists them, and share
            /// them with the other drivers' flags.
            /// </summary>
            sopAddColumn = 0x00000800,
            sopDeleteTable = 0x00000400,
            sopDeleteColumn = 0x00000200,
            sopMakeJunctionTable = 0x00000100,
            sopCreateKeyOrIndex = 0x00000080,
            sopWhereLikeDateString = 0x00000040,
            sopOrderByAscDesc = 0x00000020,
            sopWhereInSubset = 0x00000010,
            sopReturnExecutedSql = 0x00000008,
            /// <summary>
            /// This is the last of the ten sop flags, which run from 0x00000800 down to here
            /// without a gap. Each lands on at least one earlier flag's bit; this one lands on
            /// wildcard_filter_get_catalog.
            /// </summary>
            sopReturnExecutedSqlInGeneralQuery = 0x00000004,
        }

        /// <summary>
        /// Seven bits run from 0x80000000 down to 0x02000000. The constructor leaves this word at
        /// Zero and does not set CAPABLE_STMT.
        /// </summary>
        [Flags]
        public enum Prepared_stmts : UInt32
        {
            Zero = 0,
            STMT_HANDLE = 0x80000000,
            STMT_NAMED = 0x40000000,
            STMT_NUMBERED = 0x20000000,
            STMT_MULT_CURSOR = 0x10000000,
            STMT_NATIVE = 0x08000000,
            STMT_PACKAGE = 0x04000000,	// IBM AS400 BatchStatement
            STMT_NO_ORDER_INSERT_SELECT = 0x02000000,	// In INSERT VALUES the SELECT_ORDER is not good with sqlite
        }

        /// <summary>
        /// Bit 0x20000000, between CC_COMMIT and CC_ISOL_DYNAMIC, has no member. The default source
        /// leaves this word and CAPABLE_CC at Zero.
        /// </summary>
        [Flags]
        public enum Transactions : UInt32
        {
            Zero = 0,
            CC_ROLLBACK = 0x80000000,
            CC_COMMIT = 0x40000000,
            CC_ISOL_DYNAMIC = 0x10000000,
            CC_CURSOR_STABLE = 0x08000000,
            CC_READ_REPEAT = 0x04000000,
            CC_READ_ONLY = 0x02000000,
            CC_EXCLUSIVE = 0x01000000,
            CC_BREAK_TRANS = 0x00800000,
            CC_LOCK_TBL = 0x00400000,
            CC_BREAK_STMT = 0x00200000,
            CC_HOLD_CURSOR = 0x00100000,
        }

        /// <summary>
        /// Fifteen catalog bits run from 0x80000000 down to 0x00020000. The constructor leaves them
        /// and CAPABLE_SYSCAT clear.
        /// </summary>
        [Flags]
        public enum System_catalog : UInt32
        {
            Zero = 0,
            SYSCAT_QUERY = 0x80000000,
            SYSCAT_COLAUTH = 0x40000000,
            SYSCAT_COLUMNS = 0x20000000,
            SYSCAT_INDEXES = 0x10000000,
            SYSCAT_KEYS = 0x08000000,
            SYSCAT_SYNONYMS = 0x04000000,
            SYSCAT_SYNBASE = 0x02000000,
            SYSCAT_TABAUTH = 0x01000000,
            SYSCAT_TABLES = 0x00800000,
            SYSCAT_USERAUTH = 0x00400000,
            SYSCAT_VIEWS = 0x00200000,
            SYSCAT_COLEXT = 0x00100000,
            SYSCAT_JOINS = 0x00080000,
            SYSCAT_JOINSIDE = 0x00040000,
            SYSCAT_JOINCOL = 0x00020000,
        }

        /// <summary>
        /// Fourteen single bits run from 0x80000000 down to 0x00040000 with no gap, and none shares
        /// its value with another member, unlike the low band of Set_ops.
        /// </summary>
        [Flags]
        public enum Specific : UInt32
        {
            Zero = 0,
            SPEC_IN_BLANK = 0x80000000,
            SPEC_ORDER_NAME = 0x40000000,
            SPEC_JOIN_END = 0x20000000,
            SPEC_ALWAYS_ALIAS = 0x10000000,
            SPEC_AS400_BATCH = 0x08000000,
            SPEC_GROUPBY_FIELD_INDEX = 0x04000000,
            SPEC_GROUPBY_FIELD_ALIAS = 0x02000000,
            SPEC_UNICODE_LITERAL_STRING_LEADING_N = (0x01000000), // Write Unicode literal "N string"
            SPEC_FIRSTDATA_ONLY_ACCEPTS_OBJECT_NAME = (0x00800000), // Filters on eDataDictionary: e.g products (long process)
            SPEC_FORMATDATA_FLAG_UNICODE_NO_SPECIFIC_PROCESS = (0x00400000), // Unicode BDD no specific update to do
            SPEC_FORMATDATA_FLAG_DOUBLE_QUOTE_STRING_DELIMITER = (0x00200000), // eDataDictionary: QuoteChar = Double Quote for BDD (far away from DDE)
            DDI_SPEC_READS_SELECT_RETURNS_STANDARDIZED_FORMAT_FOR_DATETIMES = (0x00100000), // dates come back in NativeDateFormat / NativeTimeStampFormat (048)
            CAP_SP_EMBEDDED_HTML = (0x00080000), // the driver's results may hold HTML to show as is (099)
            spcColAccess = (0x00040000), // column access, as the BigQuery driver names it (109); next free bit
        }

        /// <summary>
        /// Each word starts as Zero even before Clear runs, since an enum backing field defaults to
        /// 0. Assigning with = replaces every bit in the word, so add to an existing word with |=.
        /// </summary>
        public CapabilitySource.Summary summary { get; set; }
        public CapabilitySource.Data_defn data_defn { get; set; }
        public CapabilitySource.Privileges privileges { get; set; }
        public CapabilitySource.Fetch_orient fetch_orient { get; set; }
        public CapabilitySource.Data_update data_update { get; set; }
        public CapabilitySource.Long_data long_data { get; set; }
        public CapabilitySource.Query query { get; set; }
        public CapabilitySource.Row_id row_id { get; set; }
        public CapabilitySource.Where where { get; set; }
        public CapabilitySource.Logical logical { get; set; }
        public CapabilitySource.Arith_ops arith_ops { get; set; }
        public CapabilitySource.Scalar_ops scalar_ops { get; set; }
        public CapabilitySource.Math_ops math_ops { get; set; }
        public CapabilitySource.String_ops string_ops { get; set; }
        public CapabilitySource.Date_ops date_ops { get; set; }
        public CapabilitySource.Financial_ops financial_ops { get; set; }
        public CapabilitySource.Subquery_ops subquery_ops { get; set; }
        public CapabilitySource.Aggregation_ops aggregation_ops { get; set; }
        public CapabilitySource.Set_ops set_ops { get; set; }
        public CapabilitySource.Prepared_stmts prepared_stmts { get; set; }
        public CapabilitySource.Transactions transactions { get; set; }
        public CapabilitySource.System_catalog system_catalog { get; set; }
        public CapabilitySource.Specific specific { get; set; }

        // Basic initialiser
        public void Clear()
        {
            // Resets all twenty-three words to Zero, so the source reports no capability. Callers
            // can use it on a constructed instance to discard the defaults before setting their
            // own bits. Any property added to the class must also be reset here, or it keeps its
            // bits across Clear.
            this.summary = Summary.Zero;
            this.data_defn = Data_defn.Zero;
            this.privileges = Privileges.Zero;
            this.fetch_orient = Fetch_orient.Zero;
            this.data_update = Data_update.Zero;
            this.long_data = Long_data.Zero;
            this.query = Query.Zero;
            this.row_id = Row_id.Zero;
            this.where = Where.Zero;
            this.logical = Logical.Zero;
            this.arith_ops = Arith_ops.Zero;
            this.scalar_ops = Scalar_ops.Zero;
            this.math_ops = Math_ops.Zero;
            this.string_ops = String_ops.Zero;
            this.date_ops = Date_ops.Zero;
            this.financial_ops = Financial_ops.Zero;
            this.subquery_ops = Subquery_ops.Zero;
            this.aggregation_ops = Aggregation_ops.Zero;
            this.set_ops = Set_ops.Zero;
            this.prepared_stmts = Prepared_stmts.Zero;
            this.transactions = Transactions.Zero;
            this.system_catalog = System_catalog.Zero;
            this.specific = Specific.Zero;
        }

        // Default initialiser - ie recording default capabilities
        public CapabilitySource()
        {
            // Words not assigned below, such as data_defn, privileges, fetch_orient and
            // transactions, stay at the Zero that Clear gave them.
            Clear(); // zero out

            // Turn on the supported capabilities
            this.summary =
                Summary.CAPABLE_QUERY |
                Summary.CAPABLE_WHERE |
                Summary.CAPABLE_LOGIC |
                Summary.CAPABLE_ARITH |
                Summary.CAPABLE_AGGR;

            // The summary just above is 0x05C08000 (QUERY, WHERE, LOGIC, ARITH, AGGR). Every
            // Arith_ops member is set here, giving 0xFE000000.
            this.arith_ops =
                Arith_ops.ARITH_PLUS |
                Arith_ops.ARITH_MINUS |
                Arith_ops.ARITH_TIMES |
                Arith_ops.ARITH_DIV |
                Arith_ops.ARITH_POS |
                Arith_ops.ARITH_NEG |
                Arith_ops.ARITH_POWER;

            // Sets seven of the fifteen Query bits, giving 0x7D100000. QUERY_BREAK,
            // QUERY_FOR_UPDATE, QUERY_EXPRESSIONS, QUERY_GROUP_NUM, QUERY_ORDER_NUM and the three
            // QUERY_NO_ bits stay clear.
            this.query =
                Query.QUERY_JOIN |
                Query.QUERY_WHERE |
                Query.QUERY_GROUP |
                Query.QUERY_HAVING |
                Query.QUERY_ORDER |
                Query.QUERY_ALIAS |
                Query.QUERY_GROUP_ARITH;


            // Gives 0xE8000000, leaving WHERE_PARAMETER and WHERE_NULL clear.
            this.where =
                Where.WHERE_OPERATOR |
                Where.WHERE_COLUMN |
                Where.WHERE_DATA |
                Where.WHERE_QUERY;

            // Sets the twelve highest Logical bits, 0xFFF00000. LOGIC_LIKE_ESC, LOGIC_IS_NULL and
            // LOGIC_LIKE_NO_EXPR stay clear.
            this.logical =
                Logical.LOGIC_AND |
                Logical.LOGIC_OR |
                Logical.LOGIC_NOT |
                Logical.LOGIC_EQ |
                Logical.LOGIC_NEQ |
                Logical.LOGIC_LT |
                Logical.LOGIC_GT |
                Logical.LOGIC_LTE |
                Logical.LOGIC_GTE |
                Logical.LOGIC_BETWEEN |
                Logical.LOGIC_IN_LIST |
                Logical.LOGIC_LIKE;

            // Gives 0xFC040000. The standard deviation and variance bits, AGGR_DISTINCT, and the
            // COUNT DISTINCT and COUNT ALL column bits stay clear, among others.
            this.aggregation_ops =
                Aggregation_ops.AGGR_MIN |
                Aggregation_ops.AGGR_MAX |
                Aggregation_ops.AGGR_COUNT_COL | // Uses query capability SELECT COUNT(*) FROM
                Aggregation_ops.AGGR_COUNT_STAR |
                Aggregation_ops.AGGR_AVG |
                Aggregation_ops.AGGR_SUM |
                Aggregation_ops.AGGR_HAS_DISTINCT;

            // CAPABLE_SET is added with |= so the five summary bits set above survive: 0x05C08000
            // becomes 0x05C0C000.
            this.summary |= Summary.CAPABLE_SET;
            // Plain = replaces set_ops outright. The next two lines add bits with |=, so moving
            // them above this assignment would lose them.
            this.set_ops =
                Set_ops.SET_PRESERVE_LEFT |
                Set_ops.SET_PRESERVE_RIGHT;

            // Type of syntax for SET_PRESERVE_LEFT and SET_PRESERVE_RIGHT
            this.set_ops |= Set_ops.SET_PRESERVE_BOTH;
            // Adding LOCALDB brings set_ops to 0x1C020000. Setting another syntax on top of this
            // without clearing LOCALDB leaves two bits inside SET_OUTER_JOIN_STYLE_MASK.
            this.set_ops |= Set_ops.SET_OUTER_JOIN_STYLE_LOCALDB;
        }
    }
}
