/*
 * Lists catalog entries for browsing RFCs, in two levels. With no RFC named, it lists the names
 * from the supplied RFC list that match the mask. With one RFC named, it lists a parameters entry,
 * the function's tables, its imported or changed structures and tables, and two virtual tables for
 * exported and changed values. GetTables normalizes the mask with ProcessMask and checks the
 * catalog cache. It then fills a three-column DataTable of path, comment and type, has the
 * connection's RfcCommentProvider fill in comments, turns each row into a table definition and
 * stores the list back in the cache.
 */
namespace ZalviRo.Sap.Client.Data.Rfc.Catalog
{
    using ZalviRo.Data.Catalog.Generic;
    using System;
    using ZalviRo.Data;
    using ZalviRo.Sap.Client.Data.Catalog;
    using ZalviRo.Sap.Client.Data.Catalog.Caching;
    using OptionsEnum = ZalviRo.Sap.Client.Data.Catalog.OptionsEnum;
    using ZalviRo.dordelix.Strings;
    using System.Collections.Generic;
    using System.Data;
    using ZalviRo.Sap.Client.Data.D7Sql;
    using IArgumentsHelperImpl = ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl;
    using System.Linq;
    using TableTypeEnum = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum;

    /// <summary>
    /// TIOneTableDefinition is the concrete definition type created for every listed entry.
    /// </summary>
    internal class TablesBrowser<TIOneTableDefinition>: ITablesBrowser where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
    {
        private R3connectionProvider r3ConnectionProvider;
        private R3connection cnx => r3ConnectionProvider.GetCnx();

        private IArgumentsHelperImpl argumentHlp = new IArgumentsHelperImpl();

        private ERPConnect.RFCFunction RFC_GET_FUNCTION_INTERFACE;
        private ERPConnect.RFCFunction RFC_FUNCTION_SEARCH;

        /// <summary>
        /// RFC names offered at the top level; each is matched with Like against the owner pattern.
        /// </summary>
        private IList<string> rfcList;
        private OptionsEnum options;


        public TablesBrowser(IR3connectionProvider cnxProvider, IList<string> rfcList, OptionsEnum options)
        {
            this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.rfcList = rfcList;
            // Both function objects are resolved through RFCPersist once, when the browser is
            // built, on the connection current at that moment.
            this.RFC_GET_FUNCTION_INTERFACE = ERPconnect.RFCPersist.GetRFCFunction(cnx, "RFC_GET_FUNCTION_INTERFACE", cnx.IsUnicode);
            this.RFC_FUNCTION_SEARCH = ERPconnect.RFCPersist.GetRFCFunction(cnx, "RFC_FUNCTION_SEARCH", cnx.IsUnicode);
            this.options = options;
        }
        public ITablesList GetTables(string mask)
        {
            var tablesLst = new ITablesListImpl();

            // The helper receives the caller's mask as given, before ProcessMask rewrites the
            // local variable below.
            var cachedListHelper = new Helper<ITablesList>(cnx.CatalogCache, options, mask);

            string ownerLevel;
            string[] levels;
            int levelsCount;

            mask = ZalviRo.Data.Catalog.Generic.Helper.ProcessMask(mask, out ownerLevel, out levels, out levelsCount);
            // The first switch decides whether levels[0] names an RFC or is a pattern over RFC
            // names. For example, "Z*" becomes owner pattern "Z*" with zero levels and lists
            // matching RFCs. An empty level becomes "*". A plain name such as BAPI_X stays at one
            // level and is treated as the RFC to open.
            switch (levelsCount)
            {
                case 0:
                    mask = "*";
                    // Even with zero levels counted, levels[0] is read here as the owner pattern.
                    ownerLevel = levels[0];
                    break;
                case 1:
                    var s = levels[0];
                    if ((s.Contains('*') || s.Contains('?')) || s == String.Empty)   // then input levels[0] is a mask, and we treat it as parent owner.
                    {
                        if (s == String.Empty) { s = "*"; }
                        ownerLevel = s;
                        levels[0] = String.Empty;
                        levelsCount = 0;
                    }
                    break;
            }
            // The columns are unnamed and are read back by index: 0 is the path, 1 the comment and
            // 2 the entry type, stored as Enum.
            var tablesInfo = new DataTable();
            tablesInfo.Columns.Add();
            tablesInfo.Columns.Add();
            tablesInfo.Columns.Add().DataType = typeof(Enum);

            // With more than one level neither case runs, so an empty list is cached and returned.
            switch (levelsCount)
            {
                case 0:     // levelsCount was 0 correctly, or recreated that way.
                    // A cached list is returned as stored, skipping the listing and the comment
                    // lookup.
                    var retl = cachedListHelper.GetCachedData(OptionsEnum.CacheRFCList);
                    if (retl != null) { return retl; }
                    foreach (var rfc in rfcList)
                    {
                        if (rfc.Like(ownerLevel))
                        {
                            // RFC names are wrapped in the '"' delimiter; the empty comment is
                            // filled in by the comment provider below.
                            tablesInfo.Rows.Add(rfc.AddDelimiter('"'), string.Empty, TableTypeEnum.Rfc);
                        }
                    }
                    // The provider updates the comment column of tablesInfo in place, before the
                    // rows are converted.
                    cnx.RfcCommentProvider.UpdateTablesComment(tablesInfo);
                    break;
                case 1:     // levelsCount was 1.  The RFC name appears in levels[0].
                    // This level uses a separate cache option from the top level, so the two
                    // listings are looked up under different flags.
                    var ret = cachedListHelper.GetCachedData(OptionsEnum.CacheRFCTableList);
                    if (ret != null) { return ret; }

                    // The parameters entry goes straight into the result list, so it comes before
                    // every row and is not passed to the comment provider.
                    addParameters(tablesLst, levels[0].AddDelimiter('"'));

                    // The function definition comes from the connection's definition cache, not
                    // from the RFC_GET_FUNCTION_INTERFACE object held by this class.
                    var rfcFunction = cnx.SapRfcDefinitionCache.GetRFCFunction(levels[0]);
                    foreach (ERPConnect.RFCTable table in rfcFunction.Function.Tables)
                    {
                        var name = table.Name;

                        if (name.Like(ownerLevel))
                        {
                            var tableName = name.AddDelimiter('"');
                            var path = levels[0].AddDelimiter('"');
                            path = ZalviRo.Data.Helper.BuildPath(path, tableName, '.');
                            var comment = "";
                            tablesInfo.Rows.Add(path, comment, TableTypeEnum.Table);
                        }
                    }
                    cnx.RfcCommentProvider.UpdateTablesComment(tablesInfo);


                    // Data.Execute answers the bare RFC path from
                    // StructureToUseAsReturnValueForRFC. When that structure exists, the first
                    // entry of AllImportedOrChangedStructures is left out here so it is not listed
                    // twice.
                    var skip = rfcFunction.StructureToUseAsReturnValueForRFC != null;
                    foreach (ERPConnect.RFCParameter parameter in rfcFunction.AllImportedOrChangedStructures)
                    {
                        if (skip)
                        {
                            skip = false;
                            continue;   // as we are on a structure parameter we know the right structure is in the return table.
                        }

                        var name = parameter.Name;
                        if (name.Like(ownerLevel))
                        {
                            // Structure and table parameter names are joined without the '"'
                            // delimiter, unlike function table names; Data.Execute strips
                            // delimiters when they are present, so both forms resolve.
                            var path = levels[0].AddDelimiter('"');
                            path = ZalviRo.Data.Helper.BuildPath(path, name, '.');
                            var comment = "";
                            tablesInfo.Rows.Add(path, comment, TableTypeEnum.VirtualOutputRfcStructParamTable);
                        }
                    }
                    foreach (ERPConnect.RFCParameter parameter in rfcFunction.AllImportedOrChangedTables)
                    {
                        var name = parameter.Name;

                        if (name.Like(ownerLevel))
                        {
                            var path = levels[0].AddDelimiter('"');
                            path = ZalviRo.Data.Helper.BuildPath(path, name, '.');
                            var comment = "";
                            tablesInfo.Rows.Add(path, comment, TableTypeEnum.RfcExportedOrChangedValuesTable);
                        }
                    }

                    {
                        // The exported and changed entries are added whatever the mask is; their
                        // last level is the literal that Data.Execute compares against.
                        var path = levels[0].AddDelimiter('"');
                        path = ZalviRo.Data.Helper.BuildPath(path, "exported", '.');
                        var comment = "Exported values for Rfc [" + levels[0] + "]";
                        tablesInfo.Rows.Add(path, comment, TableTypeEnum.VirtualRfcExportedValuesTable);
                    }
                    {
                        var path = levels[0].AddDelimiter('"');
                        path = ZalviRo.Data.Helper.BuildPath(path, "changed", '.');
                        var comment = "Changed values for Rfc [" + levels[0] + "]";
                        tablesInfo.Rows.Add(path, comment, TableTypeEnum.VirtualRfcChangedValuesTable);
                    }
                    break;
            }
            foreach (DataRow row in tablesInfo.Rows)
            {
                // Column 2 is cast back to Enum because it was declared with that type when the
                // table was built.
                tablesLst.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>((Enum)row[2], row[0].ToString(), row[1].ToString()));
            }
            // The cache is updated for every listing that reaches this point, including an empty
            // one.
            cachedListHelper.SetData(tablesLst);
            return tablesLst;
        }

        public ITablesDefinitionCache DefinitionsCache { get; set; }

        IOneTableDefinition createNewOneTableDefinition(string path, string comment)
        {
            return ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(ZalviRo.Data.Catalog.Generic.TableTypeEnum.Table, path, comment);
        }
        /// <summary>
        /// The path ends in a delimited "parameters" level, and the comment is "Parameters for Rfc"
        /// followed directly by the delimited RFC name, with no space between them.
        /// </summary>
        void addParameters(ITablesListImpl lst, string basePath)
        {
            var path = ZalviRo.Data.Helper.BuildPath(basePath, "parameters".AddDelimiter('"'), '.');
            lst.Add(ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(ZalviRo.Data.Catalog.Generic.TableTypeEnum.Parameters, path, "Parameters for Rfc" + basePath));
        }
    }
}
