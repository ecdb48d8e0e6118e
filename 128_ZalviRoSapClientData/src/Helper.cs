/*
 * Maps SAP type descriptions to .NET and SQL Server types, and converts SAP date and time values
 * into DateTime. The RFC mapping turns each RFCTYPE into a one-letter ABAP code and reuses the
 * ABAP mapping, so lengths, decimals and the date/time flag are worked out in one place. The SQL
 * mappings call the .NET mappings, then use that flag to tell dates from times, because both come
 * back as DateTime. The string constants are shared names for path levels, parameter groups and
 * column names used elsewhere in the library.
 */
using System;
using ZalviRo.Data;
using ZalviRo.Sap.ERPconnect.Unsafe;
using ERPConnect;
using ERPConnect.Utils;

namespace ZalviRo.Sap.Client.Data;

public static class Helper
{
    /// <summary>
    ///     CubesArtificialLevelString
    /// </summary>
    public const string CubesArtificialLevelString = "Cubes";

    /// <summary>
    ///     QueriesArtificialLevelString
    /// </summary>
    public const string QueriesArtificialLevelString = "Queries";

    /// <summary>
    ///     QueriesArtificialREFRESHCACHELevelString
    /// </summary>
    public const string QueriesArtificialREFRESHCACHELevelString = "Queries!";

    /// <summary>
    ///     RfcArtificialLevelString
    /// </summary>
    public const string RfcArtificialLevelString = "RFC";

    /// <summary>
    ///     InfoAreaArtificialLevelString
    /// </summary>
    public const string InfoAreaArtificialLevelString = "InfoArea";

    /// <summary>
    ///     Parameters
    /// </summary>
    public const string Parameters = "parameters";

    /// <summary>
    ///     MdxString
    /// </summary>
    public const string MdxString = "mdx";

    /// <summary>
    ///     MdxMdxString
    /// </summary>
    public const string MdxMdxString = "Mdx";

    /// <summary>
    ///     MdxMdxMaxLength
    /// </summary>
    public const int MdxMdxMaxLength = 32700;

    /// <summary>
    ///     MaxRowsString
    /// </summary>
    public const string MaxRowsString = "MaxRows";

    /// <summary>
    ///     VariantString
    /// </summary>
    public const string VariantString = "variants";

    /// <summary>
    ///     VariantColumnString
    /// </summary>
    public const string VariantColumnString = "Variant";

    /// <summary>
    ///     VariantValueString
    /// </summary>
    public const string VariantValueString = "Value";

    /// <summary>
    ///     VariantMeaningString
    /// </summary>
    public const string VariantMeaningString = "Meaning";

    /// <summary>
    ///     ExportedString
    /// </summary>
    public const string ExportedString = "exported";

    /// <summary>
    ///     ChangedString
    /// </summary>
    public const string ChangedString = "changed";

    /// <summary>
    ///     IdString
    /// </summary>
    public const string IdString = "<id>";

    /// <summary>
    ///     CubeParentTypeKey
    /// </summary>
    public const string CubeParentTypeKey = "parentType";

    /// <summary>
    /// Date floor for converted SAP dates, and the base date that time-only values are added to in
    /// SAPDateTime2NetDate.
    /// </summary>
    public static readonly DateTime DateTime19000101 = new(1900, 1, 1);

    //https://help.sap.com/viewer/753088fc00704d0a80e7fbd6803c8adb/7.2.8/en-US/ab52e75b232a4959b42e8bf71ee70f4a.html#+sdk.abap-to-.net-data-type-mapping

    public static Type ABAPType2DotNetType(string abapType, int length,
        int decimals)
    {
        // Convenience overload that throws away the length, decimals and date/time flag outputs
        // and returns only the .NET type.
        var l = 0;
        var d = 0;
        var dttiFlags = DateTimeTypeInfoEnum.Zero;
        return ABAPType2DotNetType(abapType, length, decimals, out l, out d, out dttiFlags);
    }

    public static Type ABAPType2DotNetType(string abapType, int length,
        int decimals, out int len, out int dec, out DateTimeTypeInfoEnum dttiEnum)
    {
        // Defaults: dec stays 0 and the flag stays Zero unless a branch sets them. Every return
        // path overwrites len, so the -1 is never returned.
        len = -1;
        dec = 0;
        dttiEnum = DateTimeTypeInfoEnum.Zero;
        if (null != abapType)
        {
            // Branches on the code length: one-letter ABAP codes, the two-character hex code "X'",
            // and everything else, which falls through to the string fallback.
            switch (abapType.Length)
            {
                case 1:
                    switch (abapType[0])
                    {
                        // Character-like codes C, N, g and y keep the caller's length and map to
                        // string.
                        case 'C':
                            len = length;
                            return typeof(string);
                        // D is flagged as Date with a fixed length of 8. T below is flagged as
                        // Time with length 6. Both return DateTime, so only the flag separates
                        // them.
                        case 'D':
                            dttiEnum = DateTimeTypeInfoEnum.Date;
                            len = 8;
                            return typeof(DateTime);
                        // F maps to double with length 8. dec stays 0.
                        case 'F':
                            len = 8;
                            decimals = 16; //to be sure, we keep all significant digit
                            return typeof(double);
                        case 'I':
                            len = 2;
                            return typeof(int);
                        case 'N':
                            len = length;
                            return typeof(string);
                        // P is the only case that passes decimals through to dec. For example, P
                        // with length 8 and decimals 2 gives decimal, len 8 and dec 2.
                        case 'P':
                            len = length;
                            dec = decimals;
                            return typeof(decimal);
                        case 'T':
                            dttiEnum = DateTimeTypeInfoEnum.Time;
                            len = 6;
                            return typeof(DateTime);
                        case 'g':
                            len = length;
                            return typeof(string);
                        case 'y':
                            len = length;
                            return typeof(string);
                    } //switch

                    // Unlisted one-letter codes leave the inner switch and take the string
                    // fallback at the end.
                    break;
                case 2:
                    // The only two-character code handled is "X'". The byte length picks the type:
                    // 1 gives char, 2 short, 4 int, and any other length gives byte[], so length
                    // 16 gives byte[].
                    if ("X'" == abapType)
                    {
                        len = length;
                        switch (length)
                        {
                            case 1:
                                return typeof(char);
                            case 2:
                                return typeof(short);
                            case 4:
                                return typeof(int);
                            default:
                                return typeof(byte[]);
                        }
                        ;
                    }

                    break;
            } //switch
        } //if

        // Reached for a null code, an unlisted code, or a two-character code other than "X'". The
        // result is string with the caller's length.
        len = length;
        return typeof(string);
    }

    public static Type RFCType2DotNetType(RFCTYPE rfcType, int length,
        int decimals)
    {
        // Convenience overload that keeps only the returned .NET type.
        var l = 0;
        var d = 0;
        var dttiFlags = DateTimeTypeInfoEnum.Zero;
        return RFCType2DotNetType(rfcType, length, decimals, out l, out d, out dttiFlags);
    }

    /// <summary>
    /// Converts an RFCTYPE by forwarding an equivalent ABAP code to ABAPType2DotNetType. The out
    /// values come from that call, except in the default branch.
    /// </summary>
    public static Type RFCType2DotNetType(RFCTYPE rfcType, int length,
        int decimals, out int len, out int dec, out DateTimeTypeInfoEnum dttiEnum)
    {
        len = -1;
        dec = 0;
        dttiEnum = DateTimeTypeInfoEnum.Zero;

        switch (rfcType)
        {
            case RFCTYPE.TYPE_CHAR:
                len = length;
                return ABAPType2DotNetType("C", length, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_DATE:
                return ABAPType2DotNetType("D", length, decimals, out len, out dec, out dttiEnum);

            // FLOAT and BCD both go through code F, so both give double with length 8.
            case RFCTYPE.TYPE_FLOAT:
            case RFCTYPE.TYPE_BCD:
                return ABAPType2DotNetType("F", length, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_INT:
                return ABAPType2DotNetType("I", length, decimals, out len, out dec, out dttiEnum);

            // INT2 and INT1 pass code X with a fixed length of 2 or 1 instead of the caller's
            // length. HEX below passes code X with the caller's length.
            case RFCTYPE.TYPE_INT2:
                return ABAPType2DotNetType("X", 2, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_INT1:
                return ABAPType2DotNetType("X", 1, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_TIME:
                return ABAPType2DotNetType("T", length, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_HEX:
                return ABAPType2DotNetType("X", length, decimals, out len, out dec, out dttiEnum);

            case RFCTYPE.TYPE_NUM:
                return ABAPType2DotNetType("N", length, decimals, out len, out dec, out dttiEnum);

            // STRING, XSTRING and any RFCTYPE not listed become string with the caller's length,
            // dec 0 and flag Zero.
            case RFCTYPE.TYPE_STRING:
            case RFCTYPE.TYPE_XSTRING:
            default:
                len = length;
                return typeof(string);
        } //switch
    }

    /// <summary>
    /// Date and time codes both map to DateTime, so the flag decides between SqlDbType.Date and
    /// SqlDbType.Time. For example, code T gives SqlDbType.Time. Any other type goes from its .NET
    /// type to a SqlType and then to a SqlDbType through the dordelix converter.
    /// </summary>
    public static System.Data.SqlDbType ABAPType2SqlDbType(string abapType,
        int length, int decimals, out int len, out int dec)
    {
        DateTimeTypeInfoEnum dttiEnum;
        var result = ABAPType2DotNetType(abapType, length, decimals, out len, out dec, out dttiEnum);
        switch (dttiEnum)
        {
            case DateTimeTypeInfoEnum.Time:
                return System.Data.SqlDbType.Time;
            case DateTimeTypeInfoEnum.Date:
                return System.Data.SqlDbType.Date;
            default:
                return dordelix.Misc.Converter.SqlTypeToSqlDbType(dordelix.Misc.Converter.SystemTypeToSqlType(result));
        }
    }

    /// <summary>
    /// Same as ABAPType2SqlDbType, but starts from an RFCTYPE. For example, TYPE_DATE is flagged
    /// Date and gives SqlDbType.Date.
    /// </summary>
    public static System.Data.SqlDbType RFCType2SqlDbType(RFCTYPE rfcType,
        int length, int decimals, out int len, out int dec)
    {
        DateTimeTypeInfoEnum dttiEnum;
        Type result = RFCType2DotNetType(rfcType, length, decimals, out len, out dec, out dttiEnum);
        switch (dttiEnum)
        {
            case DateTimeTypeInfoEnum.Time:
                return System.Data.SqlDbType.Time;
            case DateTimeTypeInfoEnum.Date:
                return System.Data.SqlDbType.Date;
            default:
                return dordelix.Misc.Converter.SqlTypeToSqlDbType(dordelix.Misc.Converter.SystemTypeToSqlType(result));
        }
    }

    /// <summary>
    /// Null input gives null. A six-character value is read as hhmmss and added to 1900-01-01, so
    /// "134502" becomes 1900-01-01 13:45:02. int.Parse throws if any pair is not numeric. Any other
    /// length is passed to ConversionUtils.SAPDate2NetDate.
    /// </summary>
    public static DateTime? SAPDateTime2NetDate(string? s)
    {
        if (null == s)
            return null;

        if (6 == s.Length)
            //hhmmss
            return DateTime19000101 + new TimeSpan(
                int.Parse(s.Substring(0, 2)), int.Parse(s.Substring(2, 2)),
                int.Parse(s.Substring(4, 2)));

        var dt = ConversionUtils.SAPDate2NetDate(s);
        // A non-null result earlier than 1900-01-01 is raised to that date. A null result fails
        // the comparison and is returned unchanged.
        if (dt < DateTime19000101)
            dt = DateTime19000101;

        return dt;
    }

    /// <summary>
    /// For a DateTime target, null or DBNull becomes DBNull.Value, and anything else is converted
    /// from its string form by SAPDateTime2NetDate. For any other target type, the value is
    /// returned with only null replaced by DBNull through DBNullIfNull.
    /// </summary>
    public static object SAPData2NetData(object? data, Type type)
    {
        if (type == typeof(DateTime))
            return ZalviRo.Data.Helper.IsNullOrDBNull(data) ? DBNull.Value : SAPDateTime2NetDate(data.ToString());
        else
            return ZalviRo.Data.Helper.DBNullIfNull(data);
    }
}
