/*
 * Presents a service description as a tree of table paths and columns. An empty path lists the
 * methods, sorted by name with their documentation. Any other path is routed by its first segment
 * to a per-method ViewOMIParametersAndValueAsTables helper, which is built on first use from the
 * method's XML, its parameter node map and its return/parameter infos, then cached. One subclass
 * drops parameter columns that reappear as output tables. Another derives return-value infos by
 * invoking an object[]-returning method with empty arguments and merging the DataSets it returns.
 * A column updater copies facets from a PropertyNode into a DataColumn.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZalviRo.Data;
using System.Linq;
using System.Reflection;
using ZalviRo.Data.DataColumnExtendedProperties;
using ZalviRo.Data.Objects;
using OneTableAndOneComment = ZalviRo.Data.Objects.ObjectToDatasetGeneratedInfos.OneTableAndOneComment;
using System.Runtime.Serialization.Formatters;
using ZalviRo.dordelix.Misc;
using Remoting = ZalviRo.Web.Services.Protocols;
using ZalviRo.Web.Services.Client.Data.DataColumnExtendedProperties;
using System.Web.Services.Protocols;
using System.Data.SqlTypes;
using ZalviRo.Web.Services.Client.Invoke;
using Data = System.Data;

namespace ZalviRo.Web.Services.Client.Data
{
    //----------------------------------------------------------------------------------------
    //  ViewOneServiceDescriptionAsTables
    //
    public class ViewOneServiceDescriptionAsTables
    {
        //----------------------------------------
        //      Creation
        //
        public ViewOneServiceDescriptionAsTables() { }
        /// <summary>
        /// Only this constructor builds the method map that GetTables and GetColumns look up, so it
        /// must store osd before updateMapMethods reads osd.Methods.
        /// </summary>
        public ViewOneServiceDescriptionAsTables(IOneServiceDescription osd) {
            this.osd = osd;

            updateMapMethods();
        }

        //----------------------------------------
        //      GetTables
        //
        virtual public List<OneTableAndOneComment> GetTables(string path) { 
            // Unlike GetColumns, delimiters are stripped here before trimming, so a path that is
            // only delimiters or blanks ends up empty and takes the method-list branch.
            path = ZalviRo.Data.Helper.RemoveDelimitersFromPath(path, '.', '"');
            path = path.Trim();

            if("" == path) {
                return getAllMethods();
            }
            else if(!mapMethods.ContainsKey(getMethodName(path))) {
                throw new Exception("invalid path [ " + path + "]");
            }

            // The helper for the method is created and cached on the first call, so later calls
            // for the same method reuse its state.
            return getHelper(path).GetTables(path);
        }

        //----------------------------------------
        //      GetColumns
        //
        virtual public List<DataColumn> GetColumns(string path) { 
            path = path.Trim();

            // Only trimmed, not delimiter-stripped, before the method name is extracted, so the
            // first segment must match a map key as written.
            if(!mapMethods.ContainsKey(getMethodName(path))) {
                throw new Exception("invalid path [ " + path + "]");
            }

            return getHelper(path).GetColumns(path);
        }

        //----------------------------------------
        //      Implementation
        //
        private void updateMapMethods() {
            // The map is rebuilt from scratch; if two methods share a name, the later one in
            // osd.Methods replaces the earlier.
            mapMethods = new Dictionary<string, IOneMethodInfo>();

            foreach(IOneMethodInfo omi in osd.Methods) {
                mapMethods[omi.Name] = omi;
            }
        }

        protected string getMethodName(string path) {
            // The method name is the first element of the split path, e.g. the method segment of a
            // path whose remaining segments address its parameters or output.
            return ObjectToDataSet.SplitPath(path)[0];
        }

        protected List<OneTableAndOneComment> getAllMethods() {
            List<OneTableAndOneComment> ret = new List<OneTableAndOneComment>();
            // SortedList orders entries by method name, so the returned list is alphabetical; keys
            // come from the dictionary and are already unique, so Add cannot hit a duplicate.
            SortedList<string, OneTableAndOneComment> dico = new SortedList<string, OneTableAndOneComment>();

            foreach(KeyValuePair<string, IOneMethodInfo> kvp in mapMethods) {
                dico.Add(kvp.Key, new OneTableAndOneComment() { Name = kvp.Key, Comments = kvp.Value.Documentation });
            }
            ret.AddRange(dico.Values);

            return ret;
        }

        protected ViewOMIParametersAndValueAsTables getHelper(string path) {
            string         methodName = getMethodName(path);
            ViewOMIParametersAndValueAsTables helper;

            // Lazy construction: the costly steps below, including any work done by LoadMethodInfo
            // and the info builders, run once per method name for the life of this instance.
            if(!mapMethodName2Helpers.ContainsKey(methodName)) {
                IOneMethodInfo                     omi   = mapMethods[methodName];

                // Called before the info builders below, which all read the same method info
                // object.
                omi.LoadMethodInfo();
                // Goes through the virtual createReturnValueInfos, so a subclass override decides
                // how the return-value tables are described.
                ObjectToDatasetGeneratedInfos        infos          = createReturnValueInfos(methodName);
                Dictionary<string, ObjectToDatasetGeneratedInfos>    infosForParams = createParametersInfosMap(methodName);
                MapIndexAndPath2Node   mapIndexAndPath2Node    = createMapIndexAndPath2NodeForParameters(methodName);

                helper
                    = new ViewOMIParametersAndValueAsTables(omi.xml, mapIndexAndPath2Node, infos, infosForParams);
                // The display flags are copied when the helper is created; changing the properties
                // afterwards does not affect helpers already in the cache.
                helper.ShowAllParameterTables           = showAllParameterTables;
                helper.ShowOutputTableAlways            = showOutputTableAlways;
                helper.EnableArtificialFieldForArray    = EnableArtificialFieldForArray;

                mapMethodName2Helpers[methodName] = helper;
            }
            else {
                helper = mapMethodName2Helpers[methodName];
            }

            return helper;
        }

        internal Dictionary<string, IOneMethodInfo> MapMethods { get { return mapMethods; } }

        private ObjectToDatasetGeneratedInfos createReturnValueInfos(string name) {
            IOneMethodInfo omi   = mapMethods[name];

            return createReturnValueInfos(omi);
        }

        /// <summary>
        /// Overridable hook; the default asks the method info itself to describe its return value.
        /// </summary>
        virtual protected ObjectToDatasetGeneratedInfos createReturnValueInfos(IOneMethodInfo omi) {
            return omi.CreateReturnValueInfos();
        }

        private Dictionary<string, ObjectToDatasetGeneratedInfos> createParametersInfosMap(string name) {
            return mapMethods[name].CreateParametersInfosMap();
        }

        private MapIndexAndPath2Node createMapIndexAndPath2NodeForParameters(string name) {
            // The parameter root nodes are indexed under the root name "parameters".
            return ZalviRo.Web.Services.Client.Helper.CreateMapIndexAndPath2NodeFromNodes(mapMethods[name].GetParametersRootNodes(), "parameters");
        }

        //----------------------------------------
        //      Properties
        //
        public bool ShowAllParameterTables {
            get { return showAllParameterTables; }
            set { showAllParameterTables = value; }
        }

        public bool ShowOutputTableAlways {
            get { return showOutputTableAlways; }
            set { showOutputTableAlways = value; }
        }

        public bool EnableArtificialFieldForArray {
            get { return enableArtificialFieldForArray; }
            set { enableArtificialFieldForArray = value; }
        }

        //----------------------------------------
        //      Data members
        //
        IOneServiceDescription                                          osd;
        Dictionary<string, IOneMethodInfo>                              mapMethods;
        /// <summary>
        /// Cache of built helpers keyed by method name; entries are never removed.
        /// </summary>
        Dictionary<string, ViewOMIParametersAndValueAsTables>   mapMethodName2Helpers       = new Dictionary<string, ViewOMIParametersAndValueAsTables>();
        bool                                                            showAllParameterTables      = false;
        bool                                                            showOutputTableAlways       = false;
        bool                                                            enableArtificialFieldForArray = true;
    }

    //----------------------------------------------------------------------------------------
    //  ViewOneServiceDescriptionAsTablesWithSapSpecificBehavior
    //
    public class ViewOneServiceDescriptionAsTablesWithSapSpecificBehavior : ViewOneServiceDescriptionAsTables
    {
        //----------------------------------------
        //      Creation
        //
        public ViewOneServiceDescriptionAsTablesWithSapSpecificBehavior(IOneServiceDescription osd) : base(osd) { }

        //----------------------------------------
        //      overrides
        //
        override public List<DataColumn> GetColumns(string path) {
            // The base call validates the path and throws for an unknown method before any
            // filtering happens.
            List<DataColumn> columns = base.GetColumns(path);

            if(removeTableInSapParameters) {
                ViewOMIParametersAndValueAsTables    helper = getHelper(path);

                // Filtering applies only to parameter paths; other paths return the base columns
                // unchanged.
                if(helper.IsParametersPath(path)) {
                    Dictionary<string, DataColumn>  dicoIdentifier2Column   = new Dictionary<string, DataColumn>();

                    foreach(DataColumn dc in columns) {
                        // Keys are column names with quote delimiters removed; two columns that
                        // share a name after removal make Add throw.
                        dicoIdentifier2Column.Add(ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(dc.ColumnName, '"'), dc);
                    }

                    // Tables under the method's output base path are listed so that any parameter
                    // also exposed as an output table can be dropped from the columns.
                    string                              basePath                = helper.BuildOutputBasePath();

                    foreach(OneTableAndOneComment elt in base.GetTables(basePath)) {
                        String  thePath     = elt.Name;
                        string[]    nodeNames   = ObjectToDataSet.SplitPath(thePath);

                        // Only tables three segments deep are considered; the third segment is the
                        // table's own name, e.g. an output table named Items removes parameter
                        // columns Items and Items[].
                        if(3 == nodeNames.Length) {
                            thePath = nodeNames[2];
                            thePath = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(thePath, '"');
                            if(dicoIdentifier2Column.ContainsKey(thePath)) {
                                dicoIdentifier2Column.Remove(thePath);
                            }

                            string  arrayRepresentation = thePath + "[]";
                            if(dicoIdentifier2Column.ContainsKey(arrayRepresentation)) {
                                dicoIdentifier2Column.Remove(arrayRepresentation);
                            }
                        }
                    }

                    // Surviving columns are collected into a lookup rather than returned from the
                    // dictionary directly, so the loop below can keep the original column order.
                    Dictionary<DataColumn, int> presentColumns = new Dictionary<DataColumn, int>();
                    foreach(KeyValuePair<string, DataColumn> p in dicoIdentifier2Column) {
                        presentColumns.Add(p.Value, 0);
                    }

                    List<DataColumn> tmp = columns;
                    columns = new List<DataColumn>();
                    foreach(DataColumn dc in tmp) {
                        if(presentColumns.ContainsKey(dc)) {
                            columns.Add(dc);
                        }
                    }
                }
            }

            return columns;
        }

        //----------------------------------------
        //      Properties
        //
        public bool RemoveTableInSapParameters {
            get { return removeTableInSapParameters; }
            set { removeTableInSapParameters = value; }
        }

        //----------------------------------------
        //      Data members
        //
        private bool removeTableInSapParameters = true;
    }

    //----------------------------------------------------------------------------------------
    //  ViewOneServiceDescriptionAsTablesWithSQL2005Support
    //
    public class ViewOneServiceDescriptionAsTablesWithSQL2005Support : ViewOneServiceDescriptionAsTables
    {
        //----------------------------------------
        //      Creation
        //
        public ViewOneServiceDescriptionAsTablesWithSQL2005Support(IOneServiceDescription osd, IInvokeHelpers iInvokeHelpers) : base(osd) {
            this.iInvokeHelpers  = iInvokeHelpers;
        }

        //----------------------------------------
        //      Static Helpers
        //
        public static DataSet BuildDataSetFromArrayOfObjects(object[] objs, string dataSetName) {
            // Constraints are turned off so merging DataSets whose data does not satisfy their
            // keys or relations does not fail.
            DataSet     ds              = new DataSet(dataSetName);
            ds.EnforceConstraints       = false;
            int     nTable              = 0;
            // Names already used across all merged DataSets; nTable is shared too, so fallback
            // numbering keeps increasing from one DataSet to the next.
            Dictionary<string, int> treatedTableNames   = new Dictionary<string, int>();

            foreach(object o in objs) {
                if(o is DataSet) {
                    DataSet      value1Ds = (DataSet)o;
                    Dictionary<DataTable, string>   mapTable2PreviousTableName  = new Dictionary<DataTable, string>();

                    foreach(DataTable dt in value1Ds.Tables) {
                        mapTable2PreviousTableName[dt]  = dt.TableName;

                        string  tableName   = dt.TableName;

                        // Each table is renamed to a path under dataSetName; if that path is
                        // taken, it is replaced by Table_1, Table_2 and so on until one is free.
                        tableName   = ZalviRo.Data.Helper.BuildPath(dataSetName, tableName, '.');
                        while(treatedTableNames.ContainsKey(tableName)) {
                            tableName   = string.Format("Table_{0}", ++nTable);
                            tableName   = ZalviRo.Data.Helper.BuildPath(dataSetName, tableName, '.');
                        }

                        dt.TableName                = tableName;
                        treatedTableNames[tableName] = 1;
                    }

                    // The merge copies tables under their temporary unique names, so same-named
                    // tables from different DataSets stay separate.
                    ds.Merge(value1Ds);

                    // The source DataSet's tables get their original names back, so the caller's
                    // objects are left as they were.
                    foreach(KeyValuePair<DataTable, string> kvp in mapTable2PreviousTableName) {
                        kvp.Key.TableName = kvp.Value;
                    }
                }
                else if(o.GetType().Name.Contains("SqlMessage")) {
                    PropertyInfo[]   pis = o.GetType().GetProperties();
                    int         tmp;

                    // A negative index from FindPropertyByName means the property is absent, and
                    // then the severity check is skipped.
                    tmp = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pis, "Class");
                    if(tmp >= 0) {
                        int   optClass = (int)pis[tmp].GetValue(o, null);
                        if(optClass <= 10) {
                            continue;   // informational message, severity 10 or lower
                        }
                    }

                    // A message above severity 10 stops the whole build by throwing with its text.
                    tmp = ZalviRo.dordelix.Misc.Helper.FindPropertyByName(pis, "Message");
                    if(tmp >= 0) {
                        throw new Exception((string)pis[tmp].GetValue(o, null));
                    }
                }
            }

            return ds;
        }

        public static ObjectToDatasetGeneratedInfos CreateReturnValueInfos(IOneMethodInfo omi, IInvokeHelpers iInvokeHelpers) {
            // Builds a schema by making a real call: every parameter gets a fresh empty value, the
            // method is invoked, and the returned objects are merged into one DataSet.
            OneParameterContainer[]     args        = omi.CreateNewParameters();

            for(int i=0; i<args.Count(); i++) {
                args[i].ParameterRootNode.CreateNewValue();   // init with an "empty" value
            }

            object[]    callRet = (object[])omi.InvokeMethod(args, iInvokeHelpers);
            DataSet     ds      = BuildDataSetFromArrayOfObjects(callRet, omi.Name);

            // Rows are cleared so only the table and column structure feeds the generated infos.
            ds.Clear();
            return ObjectToDataSet.GenerateInfosFromDataSet(ds, omi.Name);
        }

        //----------------------------------------
        //      overrides
        //
        protected override ObjectToDatasetGeneratedInfos createReturnValueInfos(IOneMethodInfo omi) {
            // Methods that do not return object[] keep the default description.
            if(omi.ReturnType != typeof(object[])) {
                return base.createReturnValueInfos(omi);
            }

            // Cached by method name so the invocation in CreateReturnValueInfos happens at most
            // once per method for this instance.
            if(mapMethodName2GeneratedInfos.ContainsKey(omi.Name)) {
                return mapMethodName2GeneratedInfos[omi.Name];
            }
            else {
                ObjectToDatasetGeneratedInfos   infos    = CreateReturnValueInfos(omi, iInvokeHelpers);
 
                mapMethodName2GeneratedInfos[omi.Name]  = infos;

                return infos;
            }
        }

        //----------------------------------------
        //      Data members
        //
        Invoke.IInvokeHelpers                               iInvokeHelpers;
        Dictionary<string, ObjectToDatasetGeneratedInfos>   mapMethodName2GeneratedInfos    = new Dictionary<string, ObjectToDatasetGeneratedInfos>();
    }
}

namespace ZalviRo.Web.Services.Client.Data.DataColumnExtendedProperties
{
    //----------------------------------------------------------------------------------------
    //  IUpdateDataColumnFromPropertyNode
    //
    class IUpdateDataColumnFromPropertyNode : ZalviRo.Data.DataColumnExtendedProperties.IUpdateDataColumn
    {
        //----------------------------------------
        //      Creation
        //
        public IUpdateDataColumnFromPropertyNode(PropertyNode node) {
            this.node  = node;
        }

        //----------------------------------------
        //      ZalviRo.Data.DataColumnExtendedProperties.IUpdateDataColumn Iface Impl.
        //
        public void UpdateDataColumn(DataTable dt, DataColumn dc, Type colType, object extra) {
            // Copies the node's length limit onto the column.
            dc.MaxLength    = node.MaxLength;

            // Numeric precision, string treatment and pattern from the node are packed into one
            // extra-info object and attached to the column in a single step.
            IDataColumnExtraInfoDefaultImpl    extraInfo = new IDataColumnExtraInfoDefaultImpl();
            extraInfo.TotalDigits   = node.TotalDigits;
            extraInfo.FractionDigits= node.FractionDigits;
            extraInfo.TreatStringAs = node.TreatStringAs;
            extraInfo[IUpdateDataColumnImpl.PatternKey]  = node.Pattern;

            IUpdateDataColumnDefaultImpl.SetExtraInfo(dc, extraInfo);
        }

        //----------------------------------------
        //      Data members
        //
        PropertyNode    node;
    }
}
