/*
 * Provides the SAP side of the comment providers. It resolves quoted RFC/table paths to comment
 * levels and reads catalog data from SAP. It also stores table and column comments in local ini
 * files. CommentsProvidersHelper runs three catalog function modules through the connection's RFC
 * definition cache and wraps each result row in a catalog item. It inherits comment storage from
 * CommentsProvidersStorageHelper. That storage keeps every comment under the "comments" section,
 * keyed by path, with tables and columns in separate ini files.
 */
using System.Linq;
using ZalviRo.Data;
using ZalviRo.Sap.Client.Data.Rfc;
using ZalviRo.Sap.Client.Data.Rfc.Catalog;
using ZalviRo.dordelix.Misc;
using ZalviRo.Data.Ddi;
using Ini = ZalviRo.Data.Ddi.Ini;
using ERPConnect;
using System.Diagnostics.CodeAnalysis;
using ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap;

namespace ZalviRo.Sap.Client.Data.Links;

internal class CommentsProvidersHelper : CommentsProvidersStorageHelper, ICommentsProvidersHelper
{
    private R3connection cnx;

    // ReSharper disable once ConvertToPrimaryConstructor
    public CommentsProvidersHelper(R3connection cnx)
    {
        this.cnx = cnx;
    }

    /// <summary>
    /// Splits the path, strips double-quote delimiters, and returns the first part as rfcName and
    /// the second as table, when present. The number of parts picks the level. An empty path or one
    /// with three or more parts gives Zero, with the outputs left null or set from the first parts.
    /// </summary>
    public CommentProviderHelperLevelEnum GetTableLevel(string path, out string? rfcName,
        out string? table)
    {
        var parts = path.SplitPath();
        var partsCount = parts.Count();
        rfcName = null;
        table = null;
        if (0 < partsCount)
        {
            rfcName = parts[0].RemoveDelimiterIfNeeded('"');
            if (1 < partsCount)
                table = parts[1].RemoveDelimiterIfNeeded('"');
        }

        switch (partsCount)
        {
            case 1:
                // A one-part path is a BAPI. If the cached definition names a structure to use as
                // return value, that structure's name is reported as table, so callers get a table
                // even without a second path part.
                var rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(rfcName);
                if (null != rfcFunction.StructureToUseAsReturnValueForRFC)
                    table = rfcFunction.StructureToUseAsReturnValueForRFC.Name;
                return CommentProviderHelperLevelEnum.BAPI;
            case 2:
                // For a two-part path, a second part equal to "parameters" gives Parameters. The
                // mdx, exported and changed groups give Zero, and any other name is treated as a
                // table, so a path such as A.B resolves to Table with table "B".
                if (Helper.Parameters == table)
                    return CommentProviderHelperLevelEnum.Parameters;
                else if (Helper.MdxString == table
                         || Helper.ExportedString == table
                         || Helper.ChangedString == table)
                    return CommentProviderHelperLevelEnum.Zero;
                else
                    return CommentProviderHelperLevelEnum.Table;
            default:
                return CommentProviderHelperLevelEnum.Zero;
        }
    }
    /// <inheritdoc/>
    public string BuildTablePath(string rfcName, string table)
    {
        // Quotes both names and joins them with '.', giving the two-part form that GetTableLevel
        // splits back into rfcName and table.
        var rfc = rfcName.AddDelimiter('"');
        var tbl = table.AddDelimiter('"');
        return ZalviRo.Data.Helper.BuildPath(rfc, tbl, '.');
    }

    /// <inheritdoc/>
    public IRfcFunc[] GetFunctions(string? mask, string? group, string language)
    {
        // Fills the mask, group and language exports of RFC_FUNCTION_SEARCH, executes it, and
        // wraps each FUNCTIONS row in an RfcFunc. No matching rows give an empty array.
        var rfc = cnx.SapRfcDefinitionCache.GetRFCFunction("RFC_FUNCTION_SEARCH").Function;
        rfc.Exports["FUNCNAME"].ParamValue = mask;
        rfc.Exports["GROUPNAME"].ParamValue = group;
        rfc.Exports["LANGUAGE"].ParamValue = language;

        rfc.Execute();
        var functions = rfc.Tables["FUNCTIONS"];
        var rcFunctionCatalogItems = new IRfcFunc[functions.RowCount];
        for (var i = 0; i < functions.RowCount; i++)
            rcFunctionCatalogItems[i] = new RfcFunc(functions.Rows[i]);
        return rcFunctionCatalogItems;
    }

    /// <summary>
    /// Calls RFC_GET_FUNCTION_INTERFACE for the function named by mask and wraps each PARAMS row in
    /// an Rfc_FunInt.
    /// </summary>
    public IRfc_FunInt[] GetInterfaces(string? mask, string? language, string NONE_UNICODE_LENGTH)
    {
        var rfc = cnx.SapRfcDefinitionCache.GetRFCFunction("RFC_GET_FUNCTION_INTERFACE").Function;
        rfc.Exports["FUNCNAME"].ParamValue = mask;
        rfc.Exports["LANGUAGE"].ParamValue = language;
        // A null NONE_UNICODE_LENGTH is sent as an empty string.
        rfc.Exports["NONE_UNICODE_LENGTH"].ParamValue = Converter.EmptyStringIfNull(NONE_UNICODE_LENGTH);
        rfc.Execute();
        var parameters = rfc.Tables["PARAMS"];
        var items = new IRfc_FunInt[parameters.RowCount];
        for (var i = 0; i < parameters.RowCount; i++)
            items[i] = new Rfc_FunInt(parameters.Rows[i]);
        return items;
    }

    /// <summary>
    /// Calls RPY_TABLE_READ for tableName in the given language and wraps each TABL_FIELDS row in
    /// an Rpy_Fiel.
    /// </summary>
    public IRpy_Fiel[] ReadTable(string? tableName, string? language)
    {
        var rfc = cnx.SapRfcDefinitionCache.GetRFCFunction("RPY_TABLE_READ").Function;
        rfc.Exports["ACTIVATION_TYPE_I"].ParamValue = "M";
        rfc.Exports["LANGUAGE"].ParamValue = language;
        rfc.Exports["TABLE_NAME"].ParamValue = tableName;

        rfc.Execute();
        var tblFields = rfc.Tables["TABL_FIELDS"];
        var items = new IRpy_Fiel[tblFields.RowCount];
        for (var i = 0; i < tblFields.RowCount; i++)
            items[i] = new Rpy_Fiel(tblFields.Rows[i]);
        return items;
    }
}

public class CommentsProvidersStorageHelper : ICommentsProvidersStorageHelper
{
    /// <summary>
    /// Ini file names that keep table comments and column comments apart.
    /// </summary>
    private static string TABLES_ININAME = "saptables.ini";
    private static string COLUMNS_ININAME = "sapcolumns.ini";

    public void ClearTablesCommentsStorage()
    {
        Ini iniCache = new();
        // Uses a fresh Ini instance and removes every section of the table comments file, not only
        // the "comments" section.
        foreach (var section in iniCache.ReadSections(TABLES_ININAME))
            iniCache.RemoveSection(section, TABLES_ININAME);
    }

    public void StoreTableComment(string path, string language, string comment)
    {
        iniCache.WriteProfileString("comments", path, comment, TABLES_ININAME);
    }

    public string? GetTableComment(string path, string language)
    {
        // A sentinel default separates a missing key, which returns null, from a stored comment,
        // which may be an empty string.
        var value = iniCache.GetProfileString("comments", path, "\x0001", TABLES_ININAME);
        if ("\x0001" == value)
            value = null;
        return value;
    }

    /// <summary>
    /// Shared Ini instance used by the store and get methods. The clear methods create their own.
    /// </summary>
    private Ini iniCache = new();

    public void StoreColumnComment(string path, string language, string comment)
    {
        iniCache.WriteProfileString("comments", path, comment, COLUMNS_ININAME);
    }

    public string? GetColumnComment(string path, string language)
    {
        var value = iniCache.GetProfileString("comments", path, "\x0001", COLUMNS_ININAME);
        if ("\x0001" == value)
            value = null;
        return value;
    }

    public void ClearColumnsCommentsStorage()
    {
        Ini iniCache = new();
        foreach (var section in iniCache.ReadSections(COLUMNS_ININAME))
            iniCache.RemoveSection(section, COLUMNS_ININAME);
    }
}
