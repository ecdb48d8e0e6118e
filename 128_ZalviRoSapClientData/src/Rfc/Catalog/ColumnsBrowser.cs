/*
 * Builds column lists for RFC catalog objects on an SAP connection: a structure or table
 * parameter, a function's return-value structure, or its import, export or changing parameters.
 * ColumnsBrowser.GetColumns picks the source from the object's type and first tries the catalog
 * cache. On a miss it fetches the function definition named by the first word of the object path
 * and writes one DDI-shaped row per field into a scratch DataTable. Every case that does not
 * return a cached list ends in one shared tail, which fills comments, may prepend a virtual
 * row-index column, turns the rows into typed column definitions and caches the result.
 * ColumnsBrowserFactory hands out a new browser per request, and DefinitionCache memoises RFC
 * function definitions by name in an Enterprise Library cache.
 */
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using ZalviRo.Sap.Client.Data.Catalog.Caching;
using OptionsEnum = ZalviRo.Sap.Client.Data.Catalog.OptionsEnum;
using ZalviRo.Sap.ERPconnect;
using DDIXLib;
using ERPConnect;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using System;
using System.Data;
using System.Linq;
using ZalviRo.Sap.Client.Data.D7Sql;
using IArgumentsHelperImpl = ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl;
using ZalviRo.Sap.Client.Data.Catalog;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
using ZalviRo.Data;
using ZalviRo.D7Sql.Arguments;

namespace ZalviRo.Sap.Client.Data.Rfc.Catalog
{
    /// <summary>
    /// Column reader for RFC catalog objects; the type argument is passed through to
    /// CreateNewOneColumnDefinition as the concrete column class built for each result, which is
    /// why the same constraints appear here.
    /// </summary>
    class ColumnsBrowser<TIOneColumnDefinition> :
        IColumnsBrowser where TIOneColumnDefinition :
        IOneColumnDefinitionImplBase, new()
    {
        /// <summary>
        /// Wraps the provider given to the constructor; the connection itself is asked for every
        /// time cnx is read.
        /// </summary>
        private R3connectionProvider r3ConnectionProvider;
        /// <summary>
        /// Passed to the cache helper, which uses it for both the lookup and the store in
        /// GetColumns.
        /// </summary>
        private OptionsEnum options;
        /// <summary>
        /// Not stored: each read calls GetCnx again, so the catalog cache, the definition cache and
        /// the comment provider are all reached through whatever connection GetCnx returns at that
        /// moment.
        /// </summary>
        private R3connection cnx
        {
            get
            {
                return r3ConnectionProvider.GetCnx();
            }
        }
        private IArgumentsHelperImpl argumentHlp = new IArgumentsHelperImpl();

        public ColumnsBrowser(IR3connectionProvider cnxProvider, OptionsEnum options)
        {
            this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.options = options;
        }
        /// <summary>
        /// Returns the column definitions for the object at table.Path, with the source chosen by
        /// table.Type. For each listed type a cached list, when present, is returned as is.
        /// Otherwise rows are gathered in table1 and converted in the default block, which also
        /// caches the result. A type outside the listed cases skips the cache lookup, gets no rows
        /// and no row-index column, and yields an empty list that is still stored.
        /// </summary>
        public IColumnsList GetColumns(IOneTableDefinition table)
        {
            // Result list; it is filled only in the default block, after all rows are known.
            var columns = new IColumnsListImpl();
            // One helper instance serves both the cache lookup in each case and the final SetData,
            // so the read and the write use the same path and options.
            var helper = new Helper<IColumnsList>(cnx.CatalogCache, options, table.Path);
            // Splits the path at '.' with '"' as the quoting character, then strips the quotes.
            // Word 0 is used as the RFC function name and word 1, in the cases that read it, as
            // the parameter or table name, so those cases need a path of at least two parts.
            var words = ZalviRo.Data.Helper.SplitPath(table.Path, '.', '"');
            var dequotedWords = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(words, '"');

            // Scratch table in the DDI columns layout; its rows are only an intermediate form and
            // become column definitions in the default block.
            DataTable table1 = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();
            // Extra column keeping the SqlDbType itself, because the DDI type column holds only
            // the DDI code while the final definition is built from the SqlDbType.
            table1.Columns.Add("sqldbtype", typeof(SqlDbType));

            // Turns the enum value in table.Type into its integer so it can be compared with
            // RFCcatalogTypeOfObject members whatever enum type table.Type is; the unboxing to int
            // needs that enum's underlying type to be int.
            int i = (int)Enum.ToObject(table.Type.GetType(), table.Type);
            switch (i)
            {
                // Structure: columns of the table parameter named by word 1, taken from the
                // function's imported or changed tables.
                case (int)RFCcatalogTypeOfObject.Structure:
                    {
                        // Each listed case checks the cache before touching the SAP definition, so
                        // a hit skips the fetch, the row building and the comment update.
                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        // Definitions are obtained through the connection's SapRfcDefinitionCache,
                        // keyed by the dequoted function name.
                        RFCFunction rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);
                        // The ParamValue found under word 1 must be an RFCTable for this cast to
                        // succeed.
                        RFCTable rfcTable = (RFCTable)rfcFunction.MapNameImportedOrChangedTables[dequotedWords[1]].ParamValue;

                        foreach (RFCTableColumn col in rfcTable.Columns)
                        {
                            int len; int dec;
                            // Maps the RFC type, length and decimals to a SqlDbType and hands back
                            // through len and dec the length and scale stored in the row.
                            var sqlDbType = Helper.RFCType2SqlDbType(col.Type, col.Length, col.Decimals, out len, out dec);
                            // The DDI code is derived from the SqlDbType, not from the RFC type,
                            // so two RFC types that map to the same SqlDbType get the same DDI
                            // code.
                            var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                            DataRow dr = table1.NewRow();
                            dr["sqldbtype"] = sqlDbType;
                            // The same DDI code is written twice, as a byte here and as an int in
                            // the seltype column.
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = col.Name;
                            // Left empty so the comment provider can fill it in later.
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                            // typetext and nativetypename both hold the SqlDbType name, so a field
                            // mapped to SqlDbType.Decimal shows "Decimal" in each.
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();

                            table1.Rows.Add(dr);
                        }

                        // C# cases cannot fall through, so each case jumps explicitly to the
                        // shared tail.
                        goto default;
                    }

                // One column per scalar parameter. FunctionChanging reads the changing parameters;
                // FUNCTION_EXPORT reads the import parameters, and only when the function has a
                // return-value structure.
                case (int)RFCcatalogTypeOfObject.FUNCTION_EXPORT:
                case (int)RFCcatalogTypeOfObject.FunctionChanging:
                    {

                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        var rfc = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);
                        ERPConnect.RFCParameterCollection prms = null;
                        if (RFCcatalogTypeOfObject.FunctionChanging == (RFCcatalogTypeOfObject)i)
                            prms = (rfc.Function.Changings);
                        else if ((rfc.StructureToUseAsReturnValueForRFC != null))
                            prms = (rfc.Function.Imports);

                        // With no collection chosen, as for FUNCTION_EXPORT on a function without
                        // a return-value structure, table1 stays empty and the tail returns just
                        // the row-index column.
                        if (prms == null)
                            goto default;
                        foreach (RFCParameter param in prms)
                        {
                            // Structured parameters are skipped here, so only scalar parameters
                            // become columns.
                            if (!param.IsStructure())
                            {
                                int len; int dec;
                                var sqlDbType = Helper.RFCType2SqlDbType(param.Type, param.Length, param.Decimals, out len, out dec);
                                var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                                DataRow dr = table1.NewRow();
                                dr["sqldbtype"] = sqlDbType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = param.Name;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                                table1.Rows.Add(dr);
                            }
                        }

                        goto default;
                    }

                // FunctionRfc: columns of the structure parameter named by word 1.
                case (int)RFCcatalogTypeOfObject.FunctionRfc:
                    {
                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        RFCFunction rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);

                        string subPath = dequotedWords[1];

                        // Looked up among the imported or changed structures; the ParamValue must
                        // be an RFCStructure for the cast to succeed.
                        foreach (RFCTableColumn col in ((RFCStructure)rfcFunction.MapNameToImportedOrChangedStructure[subPath].ParamValue).Columns)
                        {
                            int len; int dec;
                            var sqlDbType = Helper.RFCType2SqlDbType(col.Type, col.Length, col.Decimals, out len, out dec);
                            var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                            DataRow dr = table1.NewRow();
                            dr["sqldbtype"] = sqlDbType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = col.Name;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                            table1.Rows.Add(dr);
                        }

                        goto default;
                    }

                // FUNCTION: the fields of the return-value structure when the function has one,
                // otherwise one column per import parameter.
                case (int)RFCcatalogTypeOfObject.FUNCTION:
                    {
                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        RFCFunction rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);

                        if (rfcFunction.StructureToUseAsReturnValueForRFC != null)
                        {
                            RFCStructure rfcStructure = (RFCStructure)rfcFunction.StructureToUseAsReturnValueForRFC.ParamValue;

                            foreach (RFCTableColumn col in rfcStructure.Columns)
                            {
                                int len; int dec;
                                var sqlDbType = Helper.RFCType2SqlDbType(col.Type, col.Length, col.Decimals, out len, out dec);
                                var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                                DataRow dr = table1.NewRow();
                                dr["sqldbtype"] = sqlDbType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = col.Name;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                                table1.Rows.Add(dr);
                            }
                        }
                        else
                        {
                            // Unlike the FUNCTION_EXPORT case, import parameters are taken here
                            // without skipping structured ones.
                            foreach (RFCParameter param in rfcFunction.Function.Imports)
                            {
                                int len; int dec;
                                var sqlDbType = Helper.RFCType2SqlDbType(param.Type, param.Length, param.Decimals, out len, out dec);
                                var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                                DataRow dr = table1.NewRow();
                                dr["sqldbtype"] = sqlDbType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = param.Name;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                                table1.Rows.Add(dr);
                            }
                            // In this branch comments are applied here and again in the default
                            // block.
                            cnx.RfcColumnsCommentProvider.UpdateColumnsComment(table1, table.Path);
                        }
                        goto default;
                    }

                // FUNCTION_IMPORT: one column per export parameter; this type is not in the tail's
                // row-index list, so it gets no "<id>" column.
                case (int)RFCcatalogTypeOfObject.FUNCTION_IMPORT:
                    {
                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        RFCFunction rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);
                        foreach (RFCParameter param in rfcFunction.Function.Exports)
                        {
                            int len; int dec;
                            var sqlDbType = Helper.RFCType2SqlDbType(param.Type, param.Length, param.Decimals, out len, out dec);
                            var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                            DataRow dr = table1.NewRow();
                            dr["sqldbtype"] = sqlDbType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = param.Name;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                            dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                            table1.Rows.Add(dr);
                        }
                        // The default block calls the comment update again, so it runs twice for
                        // this type.
                        cnx.RfcColumnsCommentProvider.UpdateColumnsComment(table1, table.Path);
                        goto default;
                    }

                case (int)RFCcatalogTypeOfObject.Table:
                    {
                        var cached = helper.GetCachedData(OptionsEnum.CacheRFCColumnsList);
                        if (cached != null)
                            return cached;

                        RFCFunction rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(dequotedWords[0]);
                        string tableName = dequotedWords[1];
                        // Casts each entry of the function's tables to RFCTable and takes the
                        // first whose name equals word 1 exactly; no match gives null, and then no
                        // rows are added.
                        var table2 = (from data in (from RFCTable data in rfcFunction.Function.Tables select data) where data.Name == tableName select data).FirstOrDefault();
                        if (table2 != null)
                        {
                            foreach (RFCTableColumn col in table2.Columns)
                            {
                                int len; int dec;
                                var sqlDbType = Helper.RFCType2SqlDbType(col.Type, col.Length, col.Decimals, out len, out dec);
                                var ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, false);
                                DataRow dr = table1.NewRow();
                                dr["sqldbtype"] = sqlDbType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_type] = (System.Data.SqlTypes.SqlByte)(byte)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len] = (System.Data.SqlTypes.SqlInt32)len;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec] = (System.Data.SqlTypes.SqlInt16)dec;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = col.Name;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = string.Empty;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_typetext] = sqlDbType.ToString();
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_seltype] = (System.Data.SqlTypes.SqlInt32)(int)ddiDataType;
                                dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_nativetypename] = sqlDbType.ToString();
                                table1.Rows.Add(dr);
                            }
                        }

                        goto default;
                    }

                // Shared tail, reached by every listed case that found nothing in the cache and
                // directly by unknown types.
                default:
                    {
                        // Fills the comment column of the collected rows, looked up by the object
                        // path.
                        cnx.RfcColumnsCommentProvider.UpdateColumnsComment(table1, table.Path);

                        // Insertion virtuelle d'une colonne RowIndex
                        if ((int)RFCcatalogTypeOfObject.FUNCTION == i || (int)RFCcatalogTypeOfObject.Table == i
                            || (int)RFCcatalogTypeOfObject.FunctionRfc == i || (int)RFCcatalogTypeOfObject.Structure == i
                            || (int)RFCcatalogTypeOfObject.FUNCTION_EXPORT == i || (int)RFCcatalogTypeOfObject.FunctionChanging == i)
                        {
                            // The virtual column is an Int with length 4 and scale 0, named "<id>"
                            // passed through AddDelimiter with '"'. It is added before any real
                            // column, so it comes first in the list. FUNCTION_IMPORT and unknown
                            // types do not get it.
                            var colRowIndex = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                                                table, ColumnTypeEnum.Field, SqlDbType.Int, 4, 0, ZalviRo.Data.Helper.AddDelimiter("<id>", '"'), "Row index");
                            columns.Add(colRowIndex);
                        }

                        // Rows become definitions inside a SetResetCultureInfo scope, which the
                        // using block leaves at its end, even if an exception is thrown.
                        using (new SetResetCultureInfo())
                        {
                            foreach (DataRow dr in table1.Rows)
                            {
                                // len and dec are read back by printing the stored SqlInt32 and
                                // SqlInt16 and parsing the text, so a stored length of 10 becomes
                                // "10" and then 10. Every row sets both values, so the parse
                                // always has a number to read. Names are passed through
                                // AddDelimiter with '"', matching the form used for "<id>".
                                var col = ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>
                                    (
                                    table, ZalviRo.Data.Catalog.Generic.ColumnTypeEnum.Field,
                                         (SqlDbType)(dr["sqldbtype"]),
                                         int.Parse(dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_len].ToString()), int.Parse(dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_dec].ToString()),
                                         ZalviRo.Data.Helper.AddDelimiter(dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name].ToString(), '"'),
                                         dr[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment].ToString()
                                    );
                                columns.Add(col);
                            }
                        }
                        // Stores the finished list, row-index column included, through the same
                        // helper, so later calls for this path and options are served by the cache
                        // step.
                        helper.SetData(columns);

                        return columns;
                    }
            }
        }

    }

    /// <summary>
    /// Factory for the sub-level browser interfaces. It keeps only the provider and options, and
    /// each GetColumnsBrowser call returns a new ColumnsBrowser built from them.
    /// </summary>
    public class ColumnsBrowserFactory<TIOneColumnDefinition> : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
        where TIOneColumnDefinition :
        IOneColumnDefinitionImplBase, new()
    {
        private IR3connectionProvider cnxProvider;
        private OptionsEnum options;

        public ColumnsBrowserFactory(IR3connectionProvider cnxProvider, OptionsEnum options)
        {
            this.cnxProvider = cnxProvider;
            this.options = options;
        }

        public IColumnsBrowser GetColumnsBrowser()
        {
            return new ColumnsBrowser<TIOneColumnDefinition>(cnxProvider, options);
        }
    }

    /// <summary>
    /// Keeps RFC function definitions for one R3Connection in a cache created from a named
    /// Enterprise Library configuration.
    /// </summary>
    public class DefinitionCache
    {
        private ICacheManager cache;
        private R3Connection cnx;

        /// <summary>
        /// Registers a caching configuration named "myPolicy" with storage "myStorage" and the
        /// numeric settings 60, 25 and 1, then creates the cache by that name; each instance uses
        /// these same names.
        /// </summary>
        public DefinitionCache(R3Connection cnx)
        {
            this.cnx = cnx;
            var cacheHlpr = new CustomCacheHelper();
            var theName = "myPolicy";
            cacheHlpr.CreateCachingConfiguration(theName, 60, 25, 1, "myStorage");
            cache = cacheHlpr.CreateCache(theName);
        }
        /// <summary>
        /// On a hit, returns the entry stored under rfcName. On a miss, reads the definition from
        /// the connection using its Unicode setting, wraps it in an RFCFunction, adds it to the
        /// cache and returns it, so later calls for the same name skip the fetch while the entry
        /// remains.
        /// </summary>
        public RFCFunction GetRFCFunction(string rfcName)
        {
            RFCFunction fx;

            if (cache.Contains(rfcName))
            {
                fx = (RFCFunction)(cache.GetData(rfcName));
            }
            else
            {
                fx = new RFCFunction(RFCPersist.GetRFCFunction(cnx, rfcName, cnx.IsUnicode));
                cache.Add(rfcName, fx);
            }

            return fx;
        }
    }

    /// <summary>
    /// Plain holder for a function name and its description text, with no behaviour of its own.
    /// </summary>
    public class OneRfc
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }

}
