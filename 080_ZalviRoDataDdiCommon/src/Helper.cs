using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using ZalviRo.Configuration.Common;
using DDIXLib;

namespace ZalviRo.Data.Ddi.Common;

/// <summary>
/// F-Code manipulation Helper.
/// </summary>
public static class Helper {

    #region fields

    /// <summary>
    /// Defines the D. NULL as a <see cref="Char"/>. 
    /// </summary>
    public const char NullChar = '\x1';
    /// <summary>
    /// Defines the D. NULL as a <see cref="String"/>. 
    /// </summary>
    public const string NullString = "\u0001";
    
    #endregion

    /// <summary>
    /// Standard ISO8601 DDI date format string : {"d 'yyyy-mm-dd'"}.
    /// </summary>
    public const string DdiStandardDateFormat = "{\"d\" 'yyyy-mm-dd'}";
    /// <summary>
    /// Standard ISO8601 DDI time format string : {t 'HH:MM:SS'}.
    /// </summary>
    public const string DdiStandardTimeFormat = "{t 'HH:MM:SS'}";
    /// <summary>
    /// Standard ISO8601 DDI datetime format string : {ts 'yyyy-mm-dd HH:MM:SS.NNNNNN'}.
    /// </summary>
    public const string DdiStandardTimeStampFormat = "{ts 'yyyy-mm-dd HH:MM:SS.NNNNNN'}";

    /// <summary>
    /// Strict Regex pattern.
    /// </summary>
    private const string strictDdiStandardDateTimePattern =
        @"^" +
        "[{]" +
        @"(?:([t][s])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})[ ]([\d]{2})[:]([\d]{2})[:]([\d]{2})[\.]?(.+)?['])"
        + "|"
        + @"(?:([d])[ ][']([\d]{4})[-]([\d]{2})[-]([\d]{2})['])"
        + "|"
        + @"(?:([t])[ ][']([\d]{2})[:]([\d]{2})[:]([\d]{2})['])"
        +
        "[}]"
        ;

    /// <summary>
    /// Permissive Regex pattern.
    /// </summary>
    private const string permissiveDdiStandardDateTimePattern =
        @"^" +
        "[{]" +
        @"(?:([t][s])[ ][^']*['](\d{1,4})[^\d]*(\d{1,2})[^\d]*(\d{1,2})[^\d]*(\d{1,2})[^\d]*(\d{1,2})[^\d]*(\d{2})[^\d]*?.?(.+)?['])"
        + "|"
        + @"(?:([d])[ ][^']*['](\d{1,4})[^\d]*(\d{1,2})[^\d]*(\d{1,2})['])"
        + "|"
        + @"(?:([t])[ ][^']*['](\d{1,2})[^\d]*(\d{1,2})[^\d]*(\d{1,2})['])"
        +
        "[}]"
        ;

    /// <summary>
    /// Strict DDI datetime to datetime Regex.
    /// </summary>
    private static readonly Regex strictDdiStandardDateTimeRegEx = new Regex(strictDdiStandardDateTimePattern, RegexOptions.Compiled);
    /// <summary>
    /// Permissive DDI datetime to datetime Regex.
    /// </summary>
    private static readonly Regex permissiveDdiStandardDateTimeRegEx = new Regex(permissiveDdiStandardDateTimePattern, RegexOptions.Compiled);

    #region DDI addons

    /// <summary>
    /// Adds delimiter to identifier : "identifier".
    /// </summary>
    /// <param name="identifier">Identifier to delimit.</param>
    /// <param name="delimiters">Delimiters to use.</param>
    /// <returns>Delimited identifier on success, same identifier unchanged in other case.</returns>
    public static string AddDelimiter(string identifier, char[] delimiters) { return Data.Helper.AddDelimiter(identifier, delimiters); }

    /// <summary>
    /// Removes delimiter to identifier : "identifier" => identifier.
    /// </summary>
    /// <param name="identifier">Identifier to undelimit.</param>
    /// <param name="delimiters">Delimiters to use.</param>
    /// <returns>Undelimited identifier if delimited, same identifier unchanged in other case.</returns>
    public static string RemoveDelimiter(string identifier, char[] delimiters) { return Data.Helper.RemoveDelimiter(identifier, delimiters); }

    /// <summary>
    /// Removes delimiter to identifier if present, does nothing otherwise : "identifier" => identifier.
    /// </summary>
    /// <param name="identifier">Identifier to undelimit if delimited.</param>
    /// <param name="delimiters">Delimiters to use.</param>
    /// <returns>Undelimited identifier on success or already undelimited, same identifier unchanged otherwise.</returns>
    public static string RemoveDelimiterIfNeeded(string identifier, char[] delimiters) { return Data.Helper.RemoveDelimiterIfNeeded(identifier, delimiters); }

    /// <summary>
    /// Retrieves separator by level.
    /// </summary>
    /// <param name="tableLevel">Level 1, 2 or 3.</param>
    /// <param name="separators">Separator list : [0.] the 1st level separator, [1.] the 2nd level one and [2.] the third level one.</param>
    public static char GetSeparator(int tableLevel, char[] separators) {
        // Levels start at 1; zero or a negative level throws before the separator array is
        // touched.
        if (tableLevel <= 0)
            throw new ArgumentOutOfRangeException("tableLevel must be > 0", innerException: null);
        // An empty separator array falls back to a dot, so a caller may pass no separators at all.
        if (separators.Count() == 0)
            return '.';
        // A level deeper than the array reuses the last separator; with two separators, level 3
        // takes separators[1].
        if (tableLevel > separators.Count())
            return separators[separators.Count() - 1];
        else
            return separators[tableLevel - 1];
    }

    /// <summary>
    /// Dictionary of F-Code DDI data type : column names.
    /// </summary>
    public static readonly string DDI_COLUMN_DT_type = @"type";
    public static readonly string DDI_COLUMN_DT_len = @"len";
    public static readonly string DDI_COLUMN_DT_dec = @"dec";
    public static readonly string DDI_COLUMN_DT_name = @"name";
    public static readonly string DDI_COLUMN_DT_comment = @"comment";
    public static readonly string DDI_COLUMN_DT_typetext = @"typetext";
    public static readonly string DDI_COLUMN_DT_seltype = @"seltype";
    public static readonly string DDI_COLUMN_DT_nativetypename = @"nativetypename";

    /// <summary>
    /// Dictionary of Ddi F-Code tables column names.
    /// </summary>
    public static readonly string DDI_TABLE_DT_path = @"Table Path";
    /// <summary>
    /// Dictionary of Ddi F-Code tables column names.
    /// </summary>
    public static readonly string DDI_TABLE_DT_description = @"Table Description";

    /// <summary>
    /// Creates a F-Code formatted 8-column Datatable.<br/>
    /// </summary>
    /// <returns>Datatable prepared for data pumping of connection Ddi tables.</returns>
    public static DataTable CreateDdiColumnsDataTable() {
        // Column order and SqlTypes here set the 8-column layout that the DDI_COLUMN_DT_* names
        // refer to; rows filled elsewhere have to follow the same types.
        DataTable schemaTable = new DataTable("columns");
        schemaTable.Columns.Add(DDI_COLUMN_DT_type, typeof(SqlByte));
        schemaTable.Columns.Add(DDI_COLUMN_DT_len, typeof(SqlInt32));
        schemaTable.Columns.Add(DDI_COLUMN_DT_dec, typeof(SqlInt16));
        schemaTable.Columns.Add(DDI_COLUMN_DT_name, typeof(SqlString));
        schemaTable.Columns.Add(DDI_COLUMN_DT_comment, typeof(SqlString));
        schemaTable.Columns.Add(DDI_COLUMN_DT_typetext, typeof(SqlString));
        schemaTable.Columns.Add(DDI_COLUMN_DT_seltype, typeof(SqlInt32));
        schemaTable.Columns.Add(DDI_COLUMN_DT_nativetypename, typeof(SqlString));
        return schemaTable;
    }

    /// <summary>
    /// Creates a F-Code formatted 2-column Datatable.<br/>
    /// </summary>
    /// <returns>Datatable prepared for data pumping of connection Ddi tables.</returns>
    public static DataTable CreateDdiTablesDataTable() {
        // A 2-column layout keyed by the DDI_TABLE_DT_* names, both holding SqlString.
        DataTable schemaTable = new DataTable("tables");
        schemaTable.Columns.Add(DDI_TABLE_DT_path, typeof(SqlString));
        schemaTable.Columns.Add(DDI_TABLE_DT_description, typeof(SqlString));
        return schemaTable;
    }

    /// <summary>
    /// Converts a F-Code DDI data type to SQL data type.
    /// </summary>
    /// <param name="ddiType">Ddi specific data type.</param>
    /// <returns>Converted data type on success, SqlDbType.NVarChar by default.</returns>
    public static SqlDbType DDIDataType2SqlDbType(DDI_DataTypes ddiType) {
        SqlDbType res;
        // Any value not listed, including flagged values, falls to NVarChar through the default
        // branch.
        switch (ddiType) {
        case DDI_DataTypes.avStrA:
            res = SqlDbType.NChar;
            break;
        case DDI_DataTypes.avStrL:
            res = SqlDbType.NVarChar;
            break;
        case DDI_DataTypes.avShort:
            res = SqlDbType.SmallInt;
            break;
        case DDI_DataTypes.avLong:
            res = SqlDbType.Int;
            break;
        case DDI_DataTypes.avFloat:
            res = SqlDbType.Float;
            break;
        case DDI_DataTypes.avDecimal:
            res = SqlDbType.Decimal;
            break;
        case DDI_DataTypes.avDate:
            res = SqlDbType.Date;
            break;
        case DDI_DataTypes.avTime:
            res = SqlDbType.Time;
            break;
        case DDI_DataTypes.avDtg:
            res = SqlDbType.DateTime;
            break;
        // avBool maps to NText, and the reverse mapping sends NText back to avBool, so the pair
        // round-trips.
        case DDI_DataTypes.avBool:
            res = SqlDbType.NText;
            break;
        // avPacked and avDecimal both become Decimal; the reverse mapping only yields avDecimal,
        // so avPacked does not survive a round trip.
        case DDI_DataTypes.avPacked:
            res = SqlDbType.Decimal;
            break;
        case DDI_DataTypes.avBlob:
            res = SqlDbType.Image;
            break;
        default:
            res = SqlDbType.NVarChar;
            break;
        }
        return res;
    }

    /// <summary>
    /// Converts a F-Code DDI data type to SQL data type.
    /// </summary>
    /// <param name="ddiType">Ddi specific data type.</param>
    /// <returns>Converted data type on success, SqlDbType.NVarChar by default.</returns>
    public static SqlDbType DDIDataType2SqlDbType(int ddiType) { return DDIDataType2SqlDbType((DDI_DataTypes)ddiType); }

    /// <summary>
    /// Converts a SQL data type to a F-Code DDI data type.
    /// </summary>
    /// <param name="sqlDbType">SQL data type.</param>
    /// <param name="bigIntAsPack">Specifies how to interpret the SQL BigInt data type. Conversion is performed either to "float" or "decimal" F-Code DDI data type depending on this parameter.</param>
    /// <returns>Converted data type on success, avStrL by default.</returns>
    public static DDI_DataTypes SqlDbType2DDIDataType(SqlDbType sqlDbType, bool bigIntAsPack = false) {
        // avStrL is the starting value, so any SqlDbType without a case comes back as avStrL.
        DDI_DataTypes res = DDI_DataTypes.avStrL;
        switch (sqlDbType) {
        case SqlDbType.BigInt:
            // bigIntAsPack picks avDecimal for BigInt; otherwise BigInt goes to avFloat.
            if (bigIntAsPack)
                res = DDI_DataTypes.avDecimal;
            else
                res = DDI_DataTypes.avFloat;
            break;
        case SqlDbType.Binary:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.Bit:
            res = DDI_DataTypes.avStrA;
            break;
        case SqlDbType.Char:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.DateTime:
            res = DDI_DataTypes.avDtg;
            break;
        case SqlDbType.Decimal:
            res = DDI_DataTypes.avDecimal;
            break;
        case SqlDbType.Float:
            res = DDI_DataTypes.avFloat;
            break;
        case SqlDbType.Image:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.Int:
            res = DDI_DataTypes.avLong;
            break;
        case SqlDbType.Money:
            res = DDI_DataTypes.avFloat;
            break;
        case SqlDbType.NChar:
            res = DDI_DataTypes.avStrA;
            break;
        case SqlDbType.NText:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.NVarChar:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Real:
            res = DDI_DataTypes.avFloat;
            break;
        case SqlDbType.UniqueIdentifier:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.SmallDateTime:
            res = DDI_DataTypes.avDtg;
            break;
        case SqlDbType.SmallInt:
            res = DDI_DataTypes.avShort;
            break;
        case SqlDbType.SmallMoney:
            res = DDI_DataTypes.avFloat;
            break;
        case SqlDbType.Text:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.Timestamp:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.TinyInt:
            res = DDI_DataTypes.avShort;
            break;
        case SqlDbType.VarBinary:
            res = DDI_DataTypes.avBool;
            break;
        case SqlDbType.VarChar:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Variant:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Xml:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Udt:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Structured:
            res = DDI_DataTypes.avStrL;
            break;
        case SqlDbType.Date:
            res = DDI_DataTypes.avDate;
            break;
        case SqlDbType.Time:
            res = DDI_DataTypes.avTime;
            break;
        // DateTime2 and DateTimeOffset both become avDtg, so the offset and extra precision have
        // no DDI counterpart.
        case SqlDbType.DateTime2:
        case SqlDbType.DateTimeOffset:
            res = DDI_DataTypes.avDtg;
            break;
        }
        return res;
    }

    /// <summary>
    /// Specifies if a string contains F-Code DDI wildcards.
    /// </summary>
    /// <param name="s">String to check for wildcards.</param>
    /// <returns><see langword="true"/> if the string contains F-Code DDI wildcards, <see langword="false"/> otherwise.</returns>
    public static bool ContainsWildCards(this string s) { return s.Contains('*') || s.Contains('?'); }

    /// <summary>
    /// Replaces DDI wildcards by SQL wildcards in a string.
    /// </summary>
    /// <param name="s">String to convert from DDI wildcards to SQL wildcards.</param>
    /// <returns>Converted string with DDI wildcards replaced by SQL wildcards.</returns>
    public static string ReplaceWildCards(string s) {
        // Both wildcards become '%', so '?' widens from one character to any run; "a?c" turns into
        // "a%c".
        s = s.Replace('*', '%');
        s = s.Replace('?', '%');
        return s;
    }

    /// <summary>
    /// Checks if a string needs unicode encoding.
    /// </summary>
    /// <param name="w">String to check for unicode.</param>
    /// <returns><see langword="true"/> if string needs unicode encoding, <see langword="false"/> otherwise.</returns>
    public static bool NeedsUNICODEString(string w) {
        // The string is encoded to code page 1252 and decoded with the system default code page.
        // Any character that does not come back unchanged means a plain literal would lose data.
        byte[] foo = Encoding.GetEncoding(1252).GetBytes(w);
        return Encoding.Default.GetString(foo) != w;
    }

    /// <summary>
    /// Makes an AS/400 unicode string.
    /// </summary>
    /// <param name="data">String to convert to unicode.</param>
    /// <returns>Hexadecimal representation of unicode string on success, empty string in other case.</returns>
    public static string MakeAS400UnicodeLiteralString(string data) {
        // A null value gives the SQL keyword NULL, not a quoted literal.
        if (data == null)
            return "NULL";
        else if (data.Length <= 0)
        {
            // The empty string is written as an ordinary empty literal, not as an empty ux''
            // literal.
            return "''";
        } else {
            // Big-endian UTF-16 bytes, two hex digits each; "A" gives ux'0041'.
            byte[] hexstring = Encoding.BigEndianUnicode.GetBytes(data);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hexstring.Length; i++) {
                var strHexa = hexstring[i].ToString("X2");
                sb.Append(strHexa);
            }
            return "ux'" + sb.ToString() + "'";
        }
    }

    /// <summary>
    /// Makes a SQL Server unicode string.
    /// </summary>
    /// <param name="data">String to convert to unicode.</param>
    /// <returns>Converted unicode string on success, empty string in other case.</returns>
    public static string MakeSqlServerUnicodeString(string data) {
        // A null value gives NULL; other values double their single quotes inside N'...'.
        if (data == null)
            return "NULL";
        else if (data.Length <= 0)
            return "N''";
        else
            return "N'" + data.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Formats a string according to DDI SQL interpretation.
    /// </summary>
    /// <param name="data">String to format.</param>
    /// <param name="remoteDdiid">DDI id.</param>
    /// <returns>Formatted string according to DDI SQL interpretation on success, empty string in other case.</returns>
    public static string FormatStringForSQL(string data, DdiConnectionInfos.DdiIds remoteDdiid) {
        return Helper.FormatStringForSQL(data, remoteDdiid, false);
    }

    /// <summary>
    /// Formats a string according to DDI SQL interpretation.
    /// </summary>
    /// <param name="data">String to format.</param>
    /// <param name="remoteDdiid">DDI id.</param>
    /// <param name="always">If true, unicode is always used.</param>
    /// <returns>Formatted string according to DDI SQL interpretation on success, empty string in other case.</returns>
    public static string FormatStringForSQL(string data, DdiConnectionInfos.DdiIds remoteDdiid, bool always) {
        switch (remoteDdiid) {
        case DdiConnectionInfos.DdiIds.MI_DDI_ID_SQL:
            // SQL Server only gets an N'' literal when forced or when the text would not survive
            // code page 1252; otherwise it drops through to the plain literal below.
            if (always || (data != null && Helper.NeedsUNICODEString(data)))
                return Helper.MakeSqlServerUnicodeString(data);
            break;
        case DdiConnectionInfos.DdiIds.MI_DDI_ID_AP4:
        case DdiConnectionInfos.DdiIds.MI_DDI_ID_IP4:
            // AP4 and IP4 use the ux'' hex form under the same condition.
            if (always || (data != null && Helper.NeedsUNICODEString(data)))
                return Helper.MakeAS400UnicodeLiteralString(data);
            break;
        default:
            break;
        }

        // This null check comes after the switch; NeedsUNICODEString above is skipped for null
        // data, which then reaches here.
        if (data == null)
            return "NULL";

        // Single quotes are doubled; O'Brien gives 'O''Brien'.
        return "'" + data.Replace("'", "''") + "'";
    }

    /// <summary>
    /// Convert DDI supported DTGs pattern to .NET ones.
    /// </summary>
    /// <param name="nativeDateTimeFormat">DDI DateTime format string.</param>
    /// <returns>Converted datetime format string on success, same string unchanged in other case.</returns>
    public static string DdiDateTimeFormatToDotNetDateTimeFormat(string nativeDateTimeFormat) {
        // convert "mm" and "MM" then "ss" and "SS" patterns :  
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("M", "x");
        // 'M' is first parked as 'x' so that swapping case between minutes and months does not
        // collide; "HH:MM" becomes "HH:mm" and "mm" becomes "MM".
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("m", "M");
        // Any literal 'x' already in the input also turns into 'm' here.
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("x", "m");
        // Only the doubled "SS" is lowered; a single 'S' stays as it is.
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("SS", "ss");
        // convert "NNNNNN" pattern (using a approximation)
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("NNNNNN", "NNN000");
        // Any N that is left, including one outside a group of six, becomes a .NET fraction digit
        // 'f'.
        nativeDateTimeFormat = nativeDateTimeFormat.Replace("N", "f");
        //add surround single tick
        var s = "\\'" + nativeDateTimeFormat + "\\'";
        return s;
    }

    /// <summary>
    /// Converts a string to DateTime value.<br/>
    /// Date as example : "2016-10-05".<br/>
    /// Time as example : "16:09:36".<br/>
    /// DateTime as example : "2016-10-05 16:10:09.000000".<br/>
    /// </summary>
    /// <param name="s">Non empty String.</param>
    /// <returns>Converted string on success.</returns>
    public static DateTime DdiStandardFormatToDateTime(string s) {
        // Defaults to strict parsing.
        return DdiStandardFormatToDateTime(s, true);
    }

    /// <summary>
    /// Both regexes are static and compiled once, so repeated parsing reuses them.
    /// </summary>
    public static Regex GetRegExForDdiStandardDateTimeToDateTime([DefaultValue(true)] bool strict) {
        if (strict)
            return strictDdiStandardDateTimeRegEx;
        else
            return permissiveDdiStandardDateTimeRegEx;
    }

    /// <summary>
    /// Converts a string to DateTime value.<br/>
    /// Date as example : "2016-10-05".<br/>
    /// Time as example : "16:09:36".<br/>
    /// DateTime as example : "2016-10-05 16:10:09.000000".<br/>
    /// </summary> 
    /// <param name="s">Non empty String.</param>
    /// <param name="strict">If true, strict mode is used. If false, permissive mode is used : 
    /// with permissive mode, the string is analyzed digit by digit, recognizing groups of 4, 2, 2, 2, 2 and 2 digits.
    /// Each group is presumed to be in that order : year, month, day, hour, minute, second.
    /// Separators are ignored.<br/>
    /// Examples : thoses strings are all recognized in permissive mode and processed as {ts '2016-10-05 16:10:09.100000'} in strict mode 
    /// : "2016-10-05 16:10:09.1" , "2016 10 05 16 10 09 100000" , "2016_10_05_16_10_09_100000" , "2016.10.05.16.10.09,100000"</param>
    /// <returns>Converted string on success.</returns>
    public static DateTime DdiStandardFormatToDateTime(string s, bool strict) {
        Regex regex = GetRegExForDdiStandardDateTimeToDateTime(strict);
        return DdiStandardFormatToDateTime(s, regex);
    }

    /// <summary>
    /// Converts a DDI standard date-time string to DateTime value.<br/>
    /// Date as example : "2016-10-05".<br/>
    /// Time as example : "16:09:36".<br/>
    /// DateTime as example : "2016-10-05 16:10:09.000000".<br/>
    /// </summary>
    /// <param name="s">Non empty String.</param>
    /// <param name="regex">Regex used to recognize the string.</param>
    /// <returns>Converted string on success.</returns>
    /// <exception cref="ArgumentException">The string is not recognized.</exception>
    public static DateTime DdiStandardFormatToDateTime(string s, Regex regex) {
        // A failed match has only group 0 with no captures, so the loop finds no type mark and
        // ends at the throw.
        Match match = regex.Match(s);
        // All alternatives share one group list. The first group that captured a type mark ("ts",
        // "d" or "t") decides the layout, and its fields follow at i+1 onward.
        for (int i = 1; i < match.Groups.Count; i++) {
            var g = match.Groups[i];
            if (g.Captures.Count <= 0)
                continue;
            string typeMark = g.Captures[0].Value;
            switch (typeMark) {
                case "ts":
                    break;
                case "d":
                    return new DateTime(
                        int.Parse(match.Groups[i + 1].Captures[0].Value),
                        int.Parse(match.Groups[i + 2].Captures[0].Value),
                        int.Parse(match.Groups[i + 3].Captures[0].Value)
                    );
                case "t":
                    // A time-only value is placed on 1 January of year 1.
                    return new DateTime(1, 1, 1,
                        int.Parse(match.Groups[i + 1].Captures[0].Value),
                        int.Parse(match.Groups[i + 2].Captures[0].Value),
                        int.Parse(match.Groups[i + 3].Captures[0].Value)
                    );
                default:
                    // Digit groups are skipped until a type mark is found.
                    continue;
            }
            //is timestamp
            int fr = 0;
            // For a timestamp, the fraction group sits at i+7 in both patterns when it exists.
            if ((match.Groups.Count - 1) >= (i + 7)) {
                var gFr = match.Groups[i + 7].Captures;
                if (gFr.Count > 0) {
                    var gFrVal = gFr[0].Value;
                    // The fraction is reduced to milliseconds: "1" pads to 100, and "123456" is
                    // cut to 123.
                    if (gFrVal.Length > 3)
                        gFrVal = gFrVal.Substring(0, 3);
                    else if (gFrVal.Length < 3)
                        gFrVal = gFrVal.PadRight(3, '0');
                    // A fraction with non-digit characters makes int.Parse throw, since both
                    // patterns capture it as any text.
                    fr = int.Parse(gFrVal);
                }
            }
            // Out-of-range parts, such as month 13 in permissive mode, throw from the DateTime
            // constructor.
            return new DateTime(
                int.Parse(match.Groups[i + 1].Captures[0].Value),
                int.Parse(match.Groups[i + 2].Captures[0].Value),
                int.Parse(match.Groups[i + 3].Captures[0].Value),
                int.Parse(match.Groups[i + 4].Captures[0].Value),
                int.Parse(match.Groups[i + 5].Captures[0].Value),
                int.Parse(match.Groups[i + 6].Captures[0].Value),
                fr
            );
        }
        // Reached when no type mark matched, so the input text is included in the message.
        throw new ArgumentException("Date/Time not recognized [" + s + "]");
    }
//null string conversions and stuff
    /// <summary>
    /// Specifies if a string is a "DDI null string" (ie : "\0001").
    /// </summary>
    /// <param name="s">The string to check.</param>
    /// <returns><see langword="true"/> if string is a DDI null string, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNullString(string s) {
        return (Helper.NullString == s);
    }
//F-Code DDI dataypes stuff
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDate.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDate F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDate(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avDate);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avTime.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avTime F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiTime(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avTime);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDateAndTime(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avDtg);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiTimeStamp(DDI_DataTypes dditype) {
        return IsDdiDateAndTime(dditype);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDate or avTime or avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDate or avTime or avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDateTime(DDI_DataTypes dditype) {
        return (IsDdiDateAndTime(dditype) || IsDdiDate(dditype) || IsDdiTime(dditype));
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avLong or avShort.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avLong or avShort F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithoutDecimals(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avLong || dditype == DDI_DataTypes.avShort);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avFloat or avDecimal or avPacked.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avFloat or avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimals(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avFloat || dditype == DDI_DataTypes.avDecimal || dditype == DDI_DataTypes.avPacked);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avLong, avShort, avFloat, avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumeric(DDI_DataTypes dditype) {
        return (IsDdiNumericWithoutDecimals(dditype) || IsDdiNumericWithDecimals(dditype));
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric with decimal length and precision.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimalLen(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avDecimal || dditype == DDI_DataTypes.avPacked);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric with decimal length and precision.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimalDec(DDI_DataTypes dditype) {
        return (dditype == DDI_DataTypes.avDecimal || dditype == DDI_DataTypes.avPacked);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is an alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avStrA, avStrL or avBool F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiAlpha(DDI_DataTypes dditype) {
        // The unicode flag is cleared before comparing, so flagged and unflagged string types both
        // count as alpha.
        dditype &= ~DDI_DataTypes.avtype_UnicodeExA;  // bit turned off by SQL driver... 
        return (dditype == DDI_DataTypes.avStrA || dditype == DDI_DataTypes.avStrL || dditype == DDI_DataTypes.avBool);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is an unicode alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avStrA, avStrL or avBool with unicode flag F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiUnicodeAlpha(DDI_DataTypes dditype) {
        if (!IsDdiAlpha(dditype))
            return false;
        // The flag is only tested after the alpha check, so a non-alpha type carrying the bit
        // still returns false.
        return (((int)dditype & (int)DDI_DataTypes.avtype_UnicodeExA) != 0);
    }
    /// <summary>
    /// Specifies if a F-Code DDI type is an ANSI alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is not an alpha type with unicode flag F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiAnsiAlpha(DDI_DataTypes dditype) {
        // True for every non-alpha type too, not only for ANSI strings.
        return (!IsDdiUnicodeAlpha(dditype));
    }

//F-Code DDI dataypes stuff with "int" parameter
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDate.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDate F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDate(int dditype) { return IsDdiDate((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avTime.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avTime F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiTime(int dditype) { return IsDdiTime((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDateAndTime(int dditype) { return IsDdiDateAndTime((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiTimeStamp(int dditype) { return IsDdiTimeStamp((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avDate or avTime or avDtg.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDate or avTime or avDtg F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiDateTime(int dditype) { return IsDdiDateTime((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avLong or avShort.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avLong or avShort F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithoutDecimals(int dditype) { return IsDdiNumericWithoutDecimals((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is : avFloat or avDecimal or avPacked.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avFloat or avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimals(int dditype) { return IsDdiNumericWithDecimals((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avLong, avShort, avFloat, avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumeric(int dditype) { return IsDdiNumeric((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric with decimal length and precision.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimalLen(int dditype) { return IsDdiNumericWithDecimalLen((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is numeric with decimal length and precision.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avDecimal or avPacked F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiNumericWithDecimalDec(int dditype) { return IsDdiNumericWithDecimalDec((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is an alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avStrA, avStrL or avBool F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiAlpha(int dditype) { return IsDdiAlpha((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is an unicode alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is avStrA, avStrL or avBool with unicode flag F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiUnicodeAlpha(int dditype) { return IsDdiUnicodeAlpha((DDI_DataTypes)dditype); }
    /// <summary>
    /// Specifies if a F-Code DDI type is an ANSI alpha type.
    /// </summary>
    /// <param name="dditype">The <see cref="DDI_DataTypes"/> type.</param>
    /// <returns><see langword="true"/> if type is not an alpha type with unicode flag F-Code DDI data type, <see langword="false"/> otherwise.</returns>
    public static bool IsDdiAnsiAlpha(int dditype) { return IsDdiAnsiAlpha((DDI_DataTypes)dditype); }

    /// <summary>
    /// Get sql server IP from DDI config.
    /// </summary>
    /// <param name="sqlServerConfigName">SQL server configuration name.</param>
    /// <returns>SQL server name.</returns>
    public static string GetSqlServerServerFromDdiConfig(string sqlServerConfigName) {
        var settings = new Settings();
        // The INI path comes from the zalviro.data.ddi.sqlserver.filepath setting each time this
        // is called; nothing is cached.
        IReadWriteConfig config = new ReadWriteConfigWithIni(settings.GetProperty(@"zalviro.data.ddi.sqlserver.filepath"));
        // A missing section or key gives null, which then goes into the data source.
        return config.GetProfileString(sqlServerConfigName, @"SERVERNAME", null);
    }

    /// <summary>
    /// Makes an SQL Server Ddi Sql connection string.
    /// </summary>
    /// <param name="sqlServerConfigName">SQL server configuration name.</param>
    /// <param name="database">Database.</param>
    /// <param name="sqlServerUser">SQL server user.</param>
    /// <param name="sqlserverPassword">SQL server password.</param>
    /// <param name="extra">Extra reserved parameter.</param>
    /// <returns>SQLServer Ddi connection string.</returns>
    public static string GetSqlConnectionStringFromDdiConfig(string sqlServerConfigName, string database, string sqlServerUser = null, string sqlserverPassword = null, object extra = null) {
        return GetSqlConnectionStringFromDdiServerName(GetSqlServerServerFromDdiConfig(sqlServerConfigName), database, sqlServerUser, sqlserverPassword, extra);
    }

    /// <summary>
    /// Makes an SQL Server Ddi Sql connection string.
    /// </summary>
    /// <param name="ddiServerName">Ddi Server name.</param>
    /// <param name="database">Database.</param>
    /// <param name="sqlServerUser">SQL server user.</param>
    /// <param name="sqlserverPassword">SQL server password.</param>
    /// <param name="extra">Extra reserved parameter.</param>
    /// <returns>SQLServer Ddi connection string.</returns>
    public static string GetSqlConnectionStringFromDdiServerName(string ddiServerName, string database, string sqlServerUser = null, string sqlserverPassword = null, object extra = null) {
        // Null credentials are turned into empty strings, so only an empty user name picks
        // integrated security.
        if (sqlServerUser == null)
            sqlServerUser = String.Empty;
        if (sqlserverPassword == null)
            sqlserverPassword = String.Empty;
        string result;
        // With a user name, SQL authentication is used with double-quoted values, and MARS is
        // always on.
        if (String.Empty != sqlServerUser) {
            result = String.Format(@"Data Source={0}; User ID={1}; Password={2};MultipleActiveResultSets=True",
                Data.Helper.AddDelimiter(ddiServerName, '\"'),
                Data.Helper.AddDelimiter(sqlServerUser, '\"'),
                Data.Helper.AddDelimiter(sqlserverPassword, '\"')
            );
        }
        else {
            result = String.Format(@"Data Source={0}; Integrated Security=True;MultipleActiveResultSets=True",
                Data.Helper.AddDelimiter(ddiServerName, '\"')
            );
        }
        // The database is added without quoting; when it is null, the server's default database
        // applies.
        if (null != database)
            result += "; Database=" + database;
        return result;
    }

    #endregion

}
