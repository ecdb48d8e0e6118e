/*
 * Answers table requests against SAP BW cubes through ERPConnect: it turns a OneTableData request
 * (a table path, selected fields and paired equal-predicates) into an IReusableDataReader over a
 * DataTable. Execute picks a route by the FlatCubeList option. execute resolves the path through
 * the generic catalog and branches on the object type to list variable, hierarchy or dimension
 * members, return flat MDX, or run a query. executeFlat reads the cube, variable and "mdx" markers
 * straight from the path parts. Query runs reset the cached cube, bind variables, mark selected
 * dimensions and measures, run, then reorder the result columns through one shared MapDimensions,
 * whose single wrapper per dimension serves as dictionary and sort key.
 */
using static ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias;
using ZalviRo.D7Sql.Arguments.Values;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Reader.Reusable;
using ZalviRo.Sap.Client.Data.Cubes.Catalog;
using ZalviRo.Sap.Client.Data.Queries.Ranges;
using ZalviRo.Sap.ERPconnect;
using ERPConnect;
using ERPConnect.BW;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace ZalviRo.Sap.Client.Data.Cubes.Extract
{
    /// <summary>
    /// getMyLevelComponents supplies the name parts that both routes switch on, and GetMessage
    /// formats every trace line this class writes with itself as provider.
    /// </summary>
    class Data : ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract.DataBase, ZalviRo.D7Sql.Arguments.Execute.IExtractData, ZalviRo.dordelix.Diagnostics.ITraceHelperMsgProvider
    {
        /// <summary>
        /// Wraps the provider given to the constructor; cnx asks it for a connection on each read,
        /// and its CnxProvider is handed to the catalog browser.
        /// </summary>
        R3connectionProvider r3ConnectionProvider;

        /// <summary>
        /// Catalog options from the caller; only the FlatCubeList bit is tested here, while the
        /// whole value is passed on to TablesBrowser.
        /// </summary>
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        #region properties

        /// <summary>
        /// Set from the connection at the start of execute and executeFlat; manageVariable and its
        /// helpers write through it, so they only work after one of those has assigned it.
        /// </summary>
        dordelix.Diagnostics.TraceHelper currentTraceHelper;

        /// <summary>
        /// Calls GetCnx on every read, so each use of cnx in a method goes back to the provider.
        /// </summary>
        R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

        /// <summary>
        /// Tests a single bit, so options holding FlatCubeList together with other flags still
        /// count as flat.
        /// </summary>
        bool flatCubeList => (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.FlatCubeList) != 0;

        #endregion properties

        #region events

        public Data(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions levelsDefinitions, IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
            : base(levelsDefinitions)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.options = options;
        }

        #endregion events

        #region IExtractData

        /// <summary>
        /// Flat paths name cube, variable and mdx parts directly; all other paths go through the
        /// catalog definitions in execute.
        /// </summary>
        public IReusableDataReader Execute(OneTableData oneTableData)
        {
            if (this.flatCubeList)
                return this.executeFlat(oneTableData);
            else
                return this.execute(oneTableData);
        }

        #endregion IExtractData

        #region execute

        /// <summary>
        /// Branches on the catalog type of the requested object: a BW variable, a hierarchy or an
        /// InfoObject dimension yields a member list projected onto the selected fields, while any
        /// other type yields flat MDX, an empty table or a query result.
        /// </summary>
        IReusableDataReader execute(OneTableData oneTableData)
        {
            IReusableDataReader res;
            // All work that talks to the connection runs inside this AutoReconnect scope; res is
            // assigned in every switch branch and returned after the scope is disposed.
            using (new AutoReconnect(cnx))
            {
                currentTraceHelper = cnx.TraceHelper;

                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ExecuteStart, oneTableData);

                // Path parts lose their double-quote delimiters, so a part written "X" becomes X
                // and can match catalog and ERPConnect names.
                string[] names = getMyLevelComponents(oneTableData);
                names = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(names, '"');

                bool isMDXresult = false;
                var tblBrowser = new Catalog.TablesBrowser<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImpl>(r3ConnectionProvider.CnxProvider, options) { DefinitionsCache = cnx.GenericCatalogCache };
                string erpConnectCubePath;
                // The full path over parts 0 to Length - 1 is the key for the cached table
                // definition.
                var path = ZalviRo.Data.Helper.BuildPath(names, 0, names.Length - 1);

                ZalviRo.Data.Catalog.Generic.IOneTableDefinition cubeDefinition;
                try
                {
                    cubeDefinition = tblBrowser.DefinitionsCache.GetTableDefinition(path, tblBrowser);
                }
                catch (ZalviRoDataException ex)
                {
                    throw ex;
                }

                // ERPConnect addresses the cube by a path derived from the catalog definition, not
                // by the request path itself.
                erpConnectCubePath = ZalviRo.Sap.Client.Data.Cubes.Catalog.Helper.GetCubeERPConnectPath(cubeDefinition);

                // The definition's Type enum is reduced to its number and compared with
                // ERPConnect.Environment.TableObjectType values, so both enums must agree
                // numerically for the switch below to pick the right branch.
                var cubeType = (int)Enum.ToObject(cubeDefinition.Type.GetType(), cubeDefinition.Type);
                if (cubeType == (int)ERPConnect.Environment.TableObjectType.InfoObjectMdxCube)
                    isMDXresult = true;

                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.GetCube, oneTableData);

                // The cube comes from a per-connection definition cache, so selections and
                // variable ranges set on it earlier can still be present; the query branch resets
                // them before use.
                BWCube cube = cnx.SapCubeDefinitionCache.GetCube(erpConnectCubePath);

                switch (cubeType)
                {
                    case (int)ERPConnect.Environment.TableObjectType.BWVariable:
                        {
                            // The last path part names the variable inside the cube.
                            BWVariable var = cube.Variables[names.Last()];
                            bool isNumeric = var.Type == BWVariableType.NumericVariable;
                            string referenceDimensionName = var.ReferenceDimensionName;
                            DataTable varMemberDataTable;
                            // A reference dimension named exactly [0INFOPROV] takes its members
                            // from MultiCubePartsReader for this cube's name instead of from a
                            // dimension, and no hierarchy rework is done.
                            if (var.ReferenceDimensionName == "[0INFOPROV]")
                            {
                                var multiCubeReader = new MultiCubePartsReader(cnx);
                                varMemberDataTable = multiCubeReader.GetCubesLikeBWVariable_GetMembers(cube.Name);
                                addZalviRoMemberLevel(varMemberDataTable);
                            }
                            else if (cube.Dimensions.ContainsDimension(referenceDimensionName))
                            {
                                varMemberDataTable = cube.Dimensions[referenceDimensionName].GetMembers();
                                addZalviRoMemberLevel(varMemberDataTable);
                                // Hierarchy members are reworked only after the
                                // ZalviRoMemberLevel column exists, because that rework writes
                                // into the column.
                                reworkHierarchyMembersIfNeeded(varMemberDataTable);
                            }
                            else
                            {
                                // Fallback to the variable's own member list, requested from 0
                                // with int.MaxValue as the count bound.
                                varMemberDataTable = var.GetMembers(0, int.MaxValue);
                                addZalviRoMemberLevel(varMemberDataTable);
                            }
                            // Only a numeric variable types the MemberName column as double; the
                            // hierarchy and dimension branches always pass false.
                            res = new DataTableDataReader(buildFinalParameterDataTableFromMembers(varMemberDataTable, oneTableData, isNumeric));
                        }
                        break;
                    case (int)ERPConnect.Environment.TableObjectType.InfoObjectHierachyCube:
                    case (int)ERPConnect.Environment.TableObjectType.InfoObjectHierachy:
                        {
                            // The last two parts are dimension and hierarchy, e.g. parts ending in
                            // D, H read cube.Dimensions[D].Hierarchies[H].
                            var hier = cube.Dimensions[names[names.Length - 2]].Hierarchies[names[names.Length - 1]];
                            bool isNumeric = false;
                            DataTable dtDimMembers = hier.GetMembers();
                            addZalviRoMemberLevel(dtDimMembers);
                            reworkHierarchyMembersIfNeeded(dtDimMembers);
                            res = new DataTableDataReader(buildFinalParameterDataTableFromMembers(dtDimMembers, oneTableData, isNumeric));
                        }
                        break;
                    case (int)ERPConnect.Environment.TableObjectType.InfoObjectIC:
                    case (int)ERPConnect.Environment.TableObjectType.InfoObjectICDimension:
                        {
                            string dimName = names[names.Length - 1];
                            var dim = cube.Dimensions[dimName];
                            bool isNumeric = false;
                            // A hierarchy named exactly like the dimension, when present, supplies
                            // the members instead of the flat dimension list.
                            var h = dim.Hierarchies.Cast<Hierarchy>().Where(hier => hier.Name == dimName).FirstOrDefault();
                            DataTable dtDimMembers;
                            if (h == null)
                            {
                                dtDimMembers = dim.GetMembers();
                                var stringToFind = "[" + dimName + "].[All]";
                                // For dimension D the row whose UniqueName is [D].[All] is
                                // dropped; a null or DBNull UniqueName compares as empty, and only
                                // the first match is removed.
                                var rowToRemove = dtDimMembers.Rows.Cast<DataRow>().Where(rows => (ZalviRo.Data.Helper.IsNullOrDBNull(rows["UniqueName"]) ? string.Empty : rows["UniqueName"].ToString()) == stringToFind).FirstOrDefault();
                                if (rowToRemove != null)
                                    dtDimMembers.Rows.Remove(rowToRemove);
                            }
                            else
                                dtDimMembers = h.GetMembers();
                            addZalviRoMemberLevel(dtDimMembers);
                            reworkHierarchyMembersIfNeeded(dtDimMembers);

                            res = new DataTableDataReader(buildFinalParameterDataTableFromMembers(dtDimMembers, oneTableData, isNumeric));
                        }
                        break;
                    default:
                        {
                            DataTable resultInDataTable;
                            // An MDX cube returns its flat MDX text instead of data, without
                            // resetting or selecting anything on the cube.
                            if (isMDXresult)
                            {
                                resultInDataTable = new DataTable();
                                resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);

                                // The text lands in one row of a single string column named Mdx
                                // with MaxLength 32700.
                                resultInDataTable.Columns.Add("Mdx", typeof(string)).MaxLength = 32700;

                                resultInDataTable.Rows.Add(new object[] { cube.GetFlatMDX() });
                            }
                            else
                                if (oneTableData.SelectedFields.Count == 0)
                            {
                                resultInDataTable = new DataTable();
                                resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);
                            }
                            else
                            {
                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ResetCubeParameters, oneTableData);
                                // Clearing selections and variables first keeps state from an
                                // earlier call on the cached cube out of this query.
                                resetCubeParameters(cube);

                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ApplyCriterias, oneTableData);
                                applyCriterias(cube, oneTableData);

                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.SelectFields, oneTableData);
                                // The returned object records the request's field order, which
                                // ReworkResultDT restores after execution.
                                var dataToRebuildDataTableBecauseFlatOrdinalIsNotWorking = selectFields(cube, oneTableData);

                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ApplyDimensionCriterias, oneTableData);
                                // Has to follow selectFields, because it rewrites the
                                // [dim].[LEVEL01].MEMBERS text that only appears once a dimension
                                // is selected; it returns null when no predicate targets a
                                // dimension.
                                string dimCrit_FlatMdx = applyDimensionCriterias(cube, oneTableData);
                                bool execWithDimCrit = dimCrit_FlatMdx != null;
                                if (!execWithDimCrit)
                                    dimCrit_FlatMdx = cube.GetFlatMDX();

                                // The event is copied to a local before the null check, so a
                                // handler removed between check and call cannot cause a null
                                // invocation.
                                Diagnostics.MDXEventDelegate f = Diagnostics.MDXEvent;
                                if (f != null)
                                {
                                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.MdxEvent, oneTableData);
                                    f(dimCrit_FlatMdx);
                                }

                                // The member sets exist only in the rewritten MDX string, so that
                                // string is run through MDXExecuter; cube.Execute would query
                                // without them.
                                if (execWithDimCrit)
                                {
                                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ExecuteWithMDXExecutor, oneTableData);
                                    try
                                    {
                                        var mdxExecutor = new MDXExecuter(cnx);
                                        mdxExecutor.MDX = dimCrit_FlatMdx;
                                        mdxExecutor.Execute();
                                        resultInDataTable = mdxExecutor.Result;
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }
                                else
                                {
                                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.Execute, oneTableData);
                                    try
                                    {
                                        // Without dimension criterias the cube runs its own query
                                        // built from the selections and variables set above.
                                        resultInDataTable = cube.Execute();
                                    }
                                    catch (Exception)
                                    {
                                        throw;
                                    }
                                }

                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.BuildResultTableName, oneTableData);
                                resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);

                                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.RebuildDataTable, oneTableData);
                                // The raw result columns follow the cube's internal order, so they
                                // are moved back into the order the fields were requested.
                                resultInDataTable = dataToRebuildDataTableBecauseFlatOrdinalIsNotWorking.ReworkResultDT(resultInDataTable);
                            }

                            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                                    Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ExecuteEnd, oneTableData);
                            res = new DataTableDataReader(resultInDataTable);
                        }
                        break;
                }
            }
            return res;
        }

        /// <summary>
        /// Same result shapes as execute, but the cube path, the MDX flag and a variable name come
        /// straight from the path parts instead of from catalog definitions.
        /// </summary>
        IReusableDataReader executeFlat(OneTableData oneTableData)
        {
            currentTraceHelper = cnx.TraceHelper;

            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ExecuteStart, oneTableData);

            string[] splitedPath = getMyLevelComponents(oneTableData);
            splitedPath = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitedPath, '"');

            string erpConnectCubePath;
            bool isMDXresult = false;
            // Parts C give cube C; C, mdx give the flat MDX of C; C, Q give cube path C/Q built
            // with '/'; C, Q, mdx give the flat MDX of C/Q; C, Q, x, V give members of variable V
            // in cube C/Q. Three parts without mdx last, or any other count, are reported through
            // ThrowUnexpectedPath.
            switch (splitedPath.Length)
            {
                case 1: erpConnectCubePath = splitedPath[0]; break;
                case 2:
                    if ("mdx" == splitedPath[1])
                    {
                        erpConnectCubePath = splitedPath[0];
                        isMDXresult = true;
                    }
                    else
                        erpConnectCubePath = ZalviRo.Data.Helper.BuildPath(splitedPath[0], splitedPath[1], '/');
                    break;
                case 3:
                    if ("mdx" != splitedPath[2])
                        ZalviRoSapClientDataException.ThrowUnexpectedPath(oneTableData.TablePath);
                    isMDXresult = true;
                    erpConnectCubePath = ZalviRo.Data.Helper.BuildPath(splitedPath[0], splitedPath[1], '/');
                    break;
                case 4:
                    erpConnectCubePath = ZalviRo.Data.Helper.BuildPath(splitedPath[0], splitedPath[1], '/');
                    break;
                default:
                    ZalviRoSapClientDataException.ThrowUnexpectedPath(oneTableData.TablePath);
                    // This explicit throw ends the default branch for definite assignment, so
                    // erpConnectCubePath counts as assigned after the switch.
                    throw new Exception();
            }

            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.GetCube, oneTableData);
            BWCube cube = cnx.SapCubeDefinitionCache.GetCube(erpConnectCubePath);

            if (splitedPath.Length == 4)
            {
                // The fourth part names the variable; the third part is not read in this layout.
                BWVariable var = cube.Variables[splitedPath[3]];
                bool isNumeric = var.Type == BWVariableType.NumericVariable;
                string referenceDimensionName = var.ReferenceDimensionName;
                // Members always come from the variable's reference dimension here, with no
                // [0INFOPROV] case, no fallback to the variable's own members and no
                // ZalviRoMemberLevel column.
                MembersDataTable dtVar = cube.Dimensions[referenceDimensionName].GetMembers();
                DataTable retDT = new DataTable();
                retDT.TableName = buildResultTableName(oneTableData.TablePath);
                // One nullable column per selected field, in request order; MemberName is double
                // for a numeric variable, and every other field is a string column.
                foreach (string field in oneTableData.SelectedFields)
                {
                    var fieldUnDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field, '"');
                    DataColumn col;
                    if (fieldUnDelimiter == "MemberName")
                    {
                        col = retDT.Columns.Add(fieldUnDelimiter, isNumeric ? typeof(double) : typeof(string));
                        col.MaxLength = isNumeric ? 15 : 255;
                    }
                    else
                    {
                        col = retDT.Columns.Add(fieldUnDelimiter, typeof(string));
                        col.MaxLength = isNumeric ? 15 : 255;
                    }
                    col.AllowDBNull = true;
                }
                // Rows are copied by column name, so each selected field must name a column of the
                // member table; DataRow's string indexer throws otherwise.
                foreach (DataRow row in dtVar.Rows)
                {
                    var insertedRow = retDT.NewRow();
                    foreach (DataColumn col in retDT.Columns)
                    {
                        insertedRow[col] = row[col.ColumnName];
                    }
                    retDT.Rows.Add(insertedRow);
                }
                return new DataTableDataReader(retDT);
            }
            else
            {
                DataTable resultInDataTable;
                // The "mdx" marker returns the cube's flat MDX in a single Mdx column, like the
                // MDX-cube case of execute.
                if (isMDXresult)
                {
                    resultInDataTable = new DataTable();
                    resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);

                    resultInDataTable.Columns.Add("Mdx", typeof(string)).MaxLength = 32700;

                    resultInDataTable.Rows.Add(new object[] { cube.GetFlatMDX() });
                }
                else
                    if (oneTableData.SelectedFields.Count == 0)
                {
                    resultInDataTable = new DataTable();
                    resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);
                }
                else
                {
                    // Same preparation order as the query branch of execute, except that no
                    // dimension criterias are applied, so both the MDX event and Execute use the
                    // cube's own flat MDX.
                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ResetCubeParameters, oneTableData);
                    resetCubeParameters(cube);

                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ApplyCriterias, oneTableData);
                    applyCriterias(cube, oneTableData);

                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.SelectFields, oneTableData);
                    var dataToRebuildDataTableBecauseFlatOrdinalIsNotWorking = selectFields(cube, oneTableData);

                    Diagnostics.MDXEventDelegate f = Diagnostics.MDXEvent;
                    if (f != null)
                    {
                        currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                            Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.MdxEvent, oneTableData);
                        f(cube.GetFlatMDX());
                    }

                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.Execute, oneTableData);
                    resultInDataTable = cube.Execute();

                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.BuildResultTableName, oneTableData);
                    resultInDataTable.TableName = buildResultTableName(oneTableData.TablePath);

                    currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.RebuildDataTable, oneTableData);
                    resultInDataTable = dataToRebuildDataTableBecauseFlatOrdinalIsNotWorking.ReworkResultDT(resultInDataTable);

                }
                currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                        Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ExecuteEnd, oneTableData);
                return new DataTableDataReader(resultInDataTable);
            }
        }

        #endregion execute

        #region cubes

        /// <summary>
        /// Selections are cleared before variables; both must happen before applyCriterias and
        /// selectFields set the new request's values.
        /// </summary>
        void resetCubeParameters(ERPConnect.BW.BWCube cube)
        {
            unselectAll(cube);
            clearAllVariables(cube);
        }

        void unselectAll(ERPConnect.BW.BWCube cube)
        {
            unselectAll(cube.Dimensions);
            // Measures come as a DimensionCollection too, so the same overload clears their flags.
            unselectAll(cube.Measures);
        }

        void unselectAll(ERPConnect.BW.DimensionCollection dimensions)
        {
            foreach (Dimension dimension in dimensions)
            {
                // selectFields turns on the property named "2" followed by the dimension name
                // together with the dimension, so that property is cleared here too, but only when
                // the dimension has it.
                string propertyName = "2" + dimension.Name;
                if (dimension.Properties.Contains(propertyName))
                    dimension.Properties[propertyName].SelectForFlatMDX = false;
                dimension.SelectForFlatMDX = false;
            }
        }

        void clearAllVariables(ERPConnect.BW.BWCube cube)
        {
            clearAllVariables(cube.Variables);
        }

        /// <summary>
        /// Every variable gets a fresh empty single range and a fresh range collection, dropping
        /// values bound by an earlier run.
        /// </summary>
        void clearAllVariables(ERPConnect.BW.BWVariableCollection vars)
        {
            foreach (ERPConnect.BW.BWVariable var in vars)
            {
                var.SingleRange = new ERPConnect.Queries.Range();
                var.ComplexRanges = new ERPConnect.Queries.RangeCollection();
                var.SingleRange = new ERPConnect.Queries.Range();
            }
        }

        #region DataTableToRebuildBecauseFlatOrdinalIsNotWorking

        /// <summary>
        /// Marks each requested field for the flat MDX and records it, in request order, in the
        /// returned object for the later column reorder.
        /// </summary>
        DataToRebuildDataTableBecauseFlatOrdinalIsNotWorking selectFields(ERPConnect.BW.BWCube cube, OneTableData data)
        {
            DataToRebuildDataTableBecauseFlatOrdinalIsNotWorking res = new DataToRebuildDataTableBecauseFlatOrdinalIsNotWorking(cube);

            #region res.ListSelected

            Dictionary<Dimension, DimensionKey> dims2dimkeys = new Dictionary<Dimension, DimensionKey>();

            foreach (string field in data.SelectedFields)
            {
                string fieldUnDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field, '"');
                // The dot count decides the kind of field: a name with no dot is a dimension and
                // one with a single dot is a measure, e.g. A.B splits into 2 parts and is looked
                // up whole as measure A.B; three or more parts throw.
                int level = fieldUnDelimiter.Split('.').Length;
                switch (level)
                {
                    case 1:
                        bool isDimKey = false;
                        // A leading $ asks for the dimension's key column, e.g. $D selects
                        // dimension D and records a DimensionKey instead of the dimension wrapper.
                        if (fieldUnDelimiter.StartsWith("$"))
                        {
                            isDimKey = true;
                            fieldUnDelimiter = fieldUnDelimiter.Substring(1);
                        }

                        var dim = cube.Dimensions[fieldUnDelimiter];
                        if (isDimKey)
                        {
                            DimensionKey dimKey;
                            // One DimensionKey per dimension for this request, so asking for $D
                            // twice adds the same key object twice.
                            if (!dims2dimkeys.TryGetValue(dim, out dimKey))
                            {
                                dimKey = new DimensionKey() { Dim = dim };
                                dims2dimkeys[dim] = dimKey;
                            }
                            res.ListSelected.Add(dimKey);
                        }
                        else
                            res.ListSelected.Add(dim);

                        res.DimensionsCount++;
                        // A key request and a plain request both select the dimension and its
                        // property named "2" followed by the dimension name; they differ only in
                        // the recorded entry.
                        dim.SelectForFlatMDX = true;
                        dim.Properties["2" + dim.Name].SelectForFlatMDX = true;
                        break;
                    case 2:
                        var mea = cube.Measures[fieldUnDelimiter];
                        res.ListSelected.Add(mea);
                        mea.SelectForFlatMDX = true;
                        break;
                    default:
                        throw new ZalviRoSapClientDataException("unexpected selected item [" + field + "]");
                }
            }

            #endregion res.ListSelected

            return res;
        }

        #endregion DataTableToRebuildBecauseFlatOrdinalIsNotWorking

        /// <summary>
        /// Marker whose first position in the flat MDX bounds where the dimension member sets are
        /// searched.
        /// </summary>
        static string onColumnsTxt = "ON COLUMNS,";

        /// <summary>
        /// Rewrites the flat MDX so that each predicate naming a dimension rather than a variable
        /// restricts that dimension to the listed members. It returns null when no such predicate
        /// exists, which tells execute to run the cube directly.
        /// </summary>
        string applyDimensionCriterias(ERPConnect.BW.BWCube cube, OneTableData data)
        {
            string flatMdx = null;
            for (int i = 0; i < data.LeftFieldEqualPredicat.Count; i++)
            {
                string var = data.LeftFieldEqualPredicat[i];

                var varUnDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(var, '"');
                // Square brackets are stripped as well as quotes, so a left side written "[D]"
                // becomes D.
                varUnDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(varUnDelimiter, new char[] { '[', ']' });
                // Predicates that name a variable are skipped here; applyCriterias binds those.
                BWVariable pVar = cube.Variables.Cast<BWVariable>().Where(vars => vars.Name == varUnDelimiter).FirstOrDefault();
                if (pVar == null)
                {
                    var dim = cube.Dimensions[varUnDelimiter];

                    try
                    {
                        // The right side is converted to a list of single values; a conversion
                        // error is rethrown with the dimension name.
                        SingleValueList val = (SingleValueList)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(data.RightFieldEqualPredicat[i], ArgumentTypeEnum.SinglesList, true);

                        // The flat MDX is fetched once, and later dimension predicates keep
                        // editing the same string.
                        if (flatMdx == null)
                            flatMdx = cube.GetFlatMDX();

                        int indexOnColumn = flatMdx.IndexOf(onColumnsTxt);

                        // Only the first [D].[LEVEL01].MEMBERS after the first ON COLUMNS, is
                        // replaced; a dimension not selected has no such text, which raises the
                        // error below.
                        string toSearch = "[" + varUnDelimiter + "]" + ".[LEVEL01].MEMBERS";
                        int iStartInsert = flatMdx.IndexOf(toSearch, indexOnColumn);
                        if (iStartInsert < 0)
                            throw new Exception("dimension [" + varUnDelimiter + "] must be selected to apply a criteria on it.");

                        StringBuilder insertString = new StringBuilder("{");
                        bool first = true;
                        foreach (var v in val.GetValuesList())
                        {
                            if (first)
                                first = false;
                            else
                                insertString.Append(",");

                            string sv = v.ToString();
                            // A value already written as [..] is inserted as given, and any other
                            // value is qualified with the dimension name.
                            if (sv.StartsWith("[") && sv.EndsWith("]"))
                            {
                                insertString.Append(sv);
                            }
                            else
                            {
                                insertString.Append("[");
                                insertString.Append(varUnDelimiter);
                                insertString.Append("].[");
                                insertString.Append(sv);
                                insertString.Append("]");
                            }
                        }
                        insertString.Append("}");

                        // E.g. dimension D with values 2020 and [D].[X] turns
                        // [D].[LEVEL01].MEMBERS into {[D].[2020],[D].[X]}, keeping the text before
                        // and after unchanged.
                        flatMdx = dordelix.Strings.Helper.SmartSubString(flatMdx, 0, iStartInsert) + insertString.ToString() + dordelix.Strings.Helper.SmartSubString(flatMdx, iStartInsert + toSearch.Length);
                    }
                    catch (ZalviRo.D7Sql.Arguments.CnDD7SqlArgumentsException ex)
                    {
                        throw new ZalviRoSapClientDataException("Error while selecting dimension value [" + varUnDelimiter + "]", ex);
                    }
                }
            }
            return flatMdx;
        }

        /// <summary>
        /// Binds each predicate whose left side, with quotes removed, exactly matches a cube
        /// variable name; predicates for dimensions are left to applyDimensionCriterias.
        /// </summary>
        void applyCriterias(ERPConnect.BW.BWCube cube, OneTableData data)
        {
            // The value conversions run inside a SetResetCultureInfo scope that is disposed when
            // the loop ends.
            using (new dordelix.Globalization.SetResetCultureInfo())
            {
                Dictionary<string, int> criteriasApplied = new Dictionary<string, int>();
                for (int i = 0; i < data.LeftFieldEqualPredicat.Count; i++)
                {
                    string var = data.LeftFieldEqualPredicat[i];
                    string parameterWithoutDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(var, '"');
                    BWVariable pVar = cube.Variables.Cast<BWVariable>().Where(vars => vars.Name == parameterWithoutDelimiter).FirstOrDefault();
                    if (pVar != null)
                    {
                        BWVariable var2 = pVar;

                        try
                        {
                            // Left and right predicate lists are paired by index, so both must
                            // have the same order and length.
                            var pval = data.RightFieldEqualPredicat[i];
                            manageVariable(pval, var2);
                        }
                        catch (ZalviRo.D7Sql.Arguments.CnDD7SqlArgumentsException ex)
                        {
                            // Argument conversion errors are rethrown with the variable name;
                            // other exceptions pass through unchanged.
                            throw new ZalviRoSapClientDataException("Error while assigning variable [" + parameterWithoutDelimiter + "]", ex);
                        }
                        criteriasApplied[parameterWithoutDelimiter] = 1;
                    }
                }
            }
        }

        /// <summary>
        /// Picks the conversion from the variable's selection type; a selection type not listed
        /// leaves the variable unchanged.
        /// </summary>
        void manageVariable(IValue value, BWVariable var)
        {
            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes, Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ManageVariable, var, value);

            switch (var.SelectionType)
            {
                case BWVariableSelectionType.SingleValue:
                    manageSingleValueVariable(value, var);
                    break;
                case BWVariableSelectionType.MultipleValues:
                    manageMultipleValuesVariable(value, var);
                    break;
                case BWVariableSelectionType.Interval:
                    manageIntervalValueVariable(value, var);
                    break;
                case BWVariableSelectionType.ComplexVariable:
                    manageComplexValueVariable(value, var);
                    break;
            }
        }

        void manageSingleValueVariable(IValue value, BWVariable var)
        {
            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ManageSingleValueVariable, var, value);
            // A single-value variable needs a value convertible to one value, which is written
            // into SingleRange.
            SingleValue val = (SingleValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Single, true);
            ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRange(var.SingleRange, val);
        }

        void manageMultipleValuesVariable(IValue value, BWVariable var)
        {
            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ManageMultiValueVariable, var, value);
            // A multiple-values variable takes a list of singles, stored in ComplexRanges rather
            // than SingleRange.
            SingleValueList val = (SingleValueList)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.SinglesList, true);
            ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRangeCollection(var.ComplexRanges, val);
        }

        void manageIntervalValueVariable(IValue value, BWVariable var)
        {
            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ManageRangeValueVariable, var, value);
            // An interval variable takes one value range, written into SingleRange.
            ValueRange val = (ValueRange)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Range, true);
            ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRange(var.SingleRange, val);
        }

        /// <summary>
        /// A complex variable accepts any argument shape; complex values are walked recursively so
        /// every nested single, list, range or range list reaches the same ComplexRanges.
        /// </summary>
        void manageComplexValueVariable(IValue value, BWVariable var)
        {
            currentTraceHelper.WriteLine(Trace.TraceMainLevelEnum.Cubes,
                Trace.TraceCubeSubLevelEnum.CubeExecute, this, MessagesEnum.ManageComplexValueVariable, var, value);
            ArgumentTypeEnum argumentType = value.ArgumentType;
            switch (argumentType)
            {
                case ArgumentTypeEnum.Complex:
                    {
                        ComplexValue val = (ComplexValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Complex, true);
                        foreach (IValue v in val.GetIValueList())
                            manageComplexValueVariable(v, var);
                    }
                    break;
                case ArgumentTypeEnum.Single:
                    {
                        SingleValue val = (SingleValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Single, true);
                        ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRangeCollection(var.ComplexRanges, val);
                    }
                    break;
                case ArgumentTypeEnum.SinglesList:
                    {
                        SingleValueList val = (SingleValueList)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.SinglesList, true);
                        ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRangeCollection(var.ComplexRanges, val);
                    }
                    break;
                case ArgumentTypeEnum.Range:
                    {
                        ValueRange val = (ValueRange)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Range, true);
                        ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRangeCollection(var.ComplexRanges, val);
                    }
                    break;
                case ArgumentTypeEnum.RangesList:
                    {
                        ValueRangeList val = (ValueRangeList)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.RangesList, true);
                        ZalviRo.Sap.Client.Data.Queries.Ranges.Helper.UpdateRangeCollection(var.ComplexRanges, val);
                    }
                    break;
                default:
                    // Any other argument type is reported through ThrowUnsupportedArgumentType.
                    ZalviRoSapClientDataException.ThrowUnsupportedArgumentType(value.ArgumentType);
                    break;
            }
        }

        #endregion cubes

        #region MembersDataTable

        /// <summary>
        /// Adds an int column named ZalviRoMemberLevel that stays DBNull unless the hierarchy
        /// rework fills it; adding it twice to one table throws DuplicateNameException, so each
        /// member table gets it once.
        /// </summary>
        void addZalviRoMemberLevel(System.Data.DataTable dimMembers)
        {
            dimMembers.Columns.Add("ZalviRoMemberLevel", typeof(int));
        }

        /// <summary>
        /// Rewrites captions and levels only for member tables that contain a hierarchy node row;
        /// an empty table or one without such a row is left as it is.
        /// </summary>
        void reworkHierarchyMembersIfNeeded(System.Data.DataTable dimMembers)
        {
            if (dimMembers.Rows.Count <= 0)
                return;

            // The marker is looked for in MemberName from character 32 onward, taken up to 255
            // characters and trimmed; a null or DBNull MemberName compares as empty.
            DataRow member0hierNode = dimMembers.Rows.Cast<DataRow>().Where(data => (ZalviRo.Data.Helper.IsNullOrDBNull(data["MemberName"]) ? string.Empty : ZalviRo.dordelix.Strings.Helper.SmartSubString(data["MemberName"].ToString(), 32, 255).Trim()) == "0HIER_NODE").FirstOrDefault();
            if (member0hierNode == null)
            {
                return;
            }

            HierarchiesIndentHelper helper0hierNode = new HierarchiesIndentHelper();
            try
            {
                // Rows are fed to one helper in table order, so it carries state from row to row
                // and the values depend on that order.
                foreach (DataRow row in dimMembers.Rows)
                {
                    helper0hierNode.ManageHierarchyData(row);
                    // Each row gets the helper's text as its caption and its indent count as the
                    // level; the table must already have MemberCaption and ZalviRoMemberLevel
                    // columns.
                    row["MemberCaption"] = helper0hierNode.ToString();
                    row["ZalviRoMemberLevel"] = helper0hierNode.GetIndentCountForCurrentData();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Projects member rows onto the selected fields in request order, with the column typing
        /// of the flat variable case; every selected field must be a column of dimMembers or the
        /// copy throws.
        /// </summary>
        DataTable buildFinalParameterDataTableFromMembers(System.Data.DataTable dimMembers, OneTableData oneTableData, bool isNumeric)
        {
            DataTable retDT = new DataTable();
            retDT.TableName = buildResultTableName(oneTableData.TablePath);
            foreach (string field in oneTableData.SelectedFields)
            {
                var fieldUnDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field, '"');
                DataColumn col;
                if (fieldUnDelimiter == "MemberName")
                {
                    col = retDT.Columns.Add(fieldUnDelimiter, isNumeric ? typeof(double) : typeof(string));
                    col.MaxLength = isNumeric ? 15 : 255;
                }
                else
                {
                    col = retDT.Columns.Add(fieldUnDelimiter, typeof(string));
                    col.MaxLength = isNumeric ? 15 : 255;
                }
                col.AllowDBNull = true;
            }
            foreach (DataRow row in dimMembers.Rows)
            {
                var insertedRow = retDT.NewRow();
                foreach (DataColumn col in retDT.Columns)
                {
                    insertedRow[col] = row[col.ColumnName];
                }
                retDT.Rows.Add(insertedRow);
            }
            return retDT;
        }

        #endregion MembersDataTable

        #region ITraceHelperMsgProvider

        string ZalviRo.dordelix.Diagnostics.ITraceHelperMsgProvider.GetMessage(Enum id, object[] data)
        {
            // Each message starts with the trace helper's counter prefix for the MessagesEnum id,
            // followed by a tab.
            string retString = cnx.TraceHelper.GetMessageStartWithLineCounter(typeof(MessagesEnum), id) + "\t";

            // The meaning of data[0] depends on the id: callers pass the OneTableData first for
            // ExecuteStart and GetCube, and the BWVariable first for the Manage messages.
            switch ((MessagesEnum)id)
            {
                case MessagesEnum.ExecuteStart:
                    {
                        OneTableData execData = (OneTableData)data[0];
                        // Alias and table path, separated by a tab, identify which request the
                        // line belongs to.
                        retString += execData.Alias + "\t" + execData.TablePath;
                    }
                    break;
                case MessagesEnum.GetCube:
                    {
                        OneTableData execData = (OneTableData)data[0];
                        retString += execData.Alias + "\t" + execData.TablePath;
                    }
                    break;
                case MessagesEnum.ManageVariable:
                case MessagesEnum.ManageSingleValueVariable:
                case MessagesEnum.ManageMultiValueVariable:
                case MessagesEnum.ManageRangeValueVariable:
                case MessagesEnum.ManageComplexValueVariable:
                    {
                        var var = (BWVariable)data[0];
                        retString += var.Name;
                    }
                    break;
                default:
                    // Every other message, including ones written with a OneTableData, is rendered
                    // generically from all passed objects.
                    retString += dordelix.Diagnostics.TraceHelper.GetStringFromObjects(data);
                    break;
            }
            return retString;
        }

        #endregion ITraceHelperMsgProvider

        #region classes

        enum MessagesEnum
        {
            /// <summary>
            /// Zero holds value 0, so the messages written by this class start at 1.
            /// </summary>
            Zero,
            ExecuteStart,
            GetCube,
            ResetCubeParameters,
            ApplyCriterias,
            SelectFields,
            MdxEvent,
            Execute,
            BuildResultTableName,
            RebuildDataTable,
            ExecuteEnd,
            ManageVariable,
            ManageSingleValueVariable,
            ManageMultiValueVariable,
            ManageRangeValueVariable,
            ManageComplexValueVariable,
            ApplyDimensionCriterias,
            ExecuteWithMDXExecutor,
        }

        /// <summary>
        /// Wrapper around an ERPConnect dimension or measure, with no Equals override, so
        /// dictionaries keyed by it compare by reference and each dimension needs one shared
        /// wrapper.
        /// </summary>
        class DimensionBase
        {
            public ERPConnect.BW.Dimension Dim { get; set; }

            /// <summary>
            /// Lets a wrapper be passed where a Dimension is expected, which the reorder code uses
            /// to get back to the shared wrapper.
            /// </summary>
            public static implicit operator ERPConnect.BW.Dimension(DimensionBase d) { return d.Dim; }
        }

        /// <summary>
        /// Marks a $-prefixed request for a dimension's key; its type alone tells the reorder code
        /// to use the key column.
        /// </summary>
        class DimensionKey : DimensionBase { }

        /// <summary>
        /// Lazily creates one T per Dimension and returns the same instance on later calls.
        /// </summary>
        class MapDimensionToDimensionTempl<T> : Dictionary<ERPConnect.BW.Dimension, T> where T : DimensionBase, new()
        {
            public T GetDimensionBase(ERPConnect.BW.Dimension dim, bool createIfNotFound)
            {
                T di;
                if (!this.TryGetValue(dim, out di))
                {
                    // Without creation a missing dimension yields null instead of a new entry.
                    if (!createIfNotFound)
                        return null;

                    di = new T() { Dim = dim };
                    this[dim] = di;
                }
                return di;
            }

            public T GetDimensionBase(ERPConnect.BW.Dimension dim) => GetDimensionBase(dim, true);
        }

        class MapDimensionToDimensionBase : MapDimensionToDimensionTempl<DimensionBase> { }

        class MapDimensionToDimensionKey : MapDimensionToDimensionTempl<DimensionKey> { }

        /// <summary>
        /// Holds the wrapper maps shared by every list and index map of one rebuild object, so they
        /// all resolve a Dimension to the same DimensionBase.
        /// </summary>
        class MapDimensions
        {
            public MapDimensionToDimensionBase MapDimensionToDimensionBase => mapDimensionToDimensionBase;

            public MapDimensionToDimensionKey MapDimensionToDimensionKey => mapDimensionToDimensionKey;

            MapDimensionToDimensionBase mapDimensionToDimensionBase = new MapDimensionToDimensionBase();
            MapDimensionToDimensionKey mapDimensionToDimensionKey = new MapDimensionToDimensionKey();

            public DimensionBase GetDimensionBase(ERPConnect.BW.Dimension dim, bool createIfNotFound) => mapDimensionToDimensionBase.GetDimensionBase(dim, createIfNotFound);

            public DimensionKey GetDimensionKey(ERPConnect.BW.Dimension dim, bool createIfNotFound) => mapDimensionToDimensionKey.GetDimensionBase(dim, createIfNotFound);
        }

        class ListDimensionBase : List<DimensionBase>
        {
            MapDimensions mapDimensions;

            public ListDimensionBase(MapDimensions mapDimensions)
            {
                this.mapDimensions = mapDimensions;
            }

            /// <summary>
            /// A raw Dimension is replaced by its shared wrapper, so adding the same dimension
            /// twice adds one object twice.
            /// </summary>
            public void Add(ERPConnect.BW.Dimension dim)
            {
                base.Add(mapDimensions.GetDimensionBase(dim, true));
            }

            public void Add(DimensionBase dim)
            {
                base.Add(dim);
            }

            /// <summary>
            /// A DimensionKey is stored as given, so it stays distinct from the dimension's shared
            /// wrapper.
            /// </summary>
            public void Add(DimensionKey dim)
            {
                base.Add(dim);
            }
        }

        /// <summary>
        /// Index table keyed by wrapper, where a raw Dimension is first turned into its shared
        /// wrapper.
        /// </summary>
        class MapDimensionBaseToInt : Dictionary<DimensionBase, int>
        {
            MapDimensions mapDimensions;

            public MapDimensionBaseToInt(MapDimensions mapDimensions)
            {
                this.mapDimensions = mapDimensions;
            }

            public new int this[ERPConnect.BW.Dimension key]
            {
                // Even a read creates the wrapper when missing; the read itself then throws
                // KeyNotFoundException if no index was stored for it.
                get { return base[mapDimensions.GetDimensionBase(key, true)]; }
                set { base[mapDimensions.GetDimensionBase(key, true)] = value; }
            }

            public new int this[DimensionBase key]
            {
                get { return base[key]; }
                set { base[key] = value; }
            }

            public new int this[DimensionKey key]
            {
                get { return base[key]; }
                set { base[key] = value; }
            }
        }

        /// <summary>
        /// Records the request's selections and the cube's dimension and measure order, so
        /// ReworkResultDT can put the executed result's columns back in request order.
        /// </summary>
        class DataToRebuildDataTableBecauseFlatOrdinalIsNotWorking
        {
            MapDimensionBaseToInt mapDimension2DimensionIndex;
            MapDimensionBaseToInt mapMeasures2MeasuresIndex;
            ListDimensionBase listSelected;

            /// <summary>
            /// The one map all lists and index tables below use, which keeps a dimension's wrapper
            /// identical across them.
            /// </summary>
            MapDimensions mapDimensions = new MapDimensions();

            public DataToRebuildDataTableBecauseFlatOrdinalIsNotWorking(BWCube cube)
            {
                mapDimension2DimensionIndex = new MapDimensionBaseToInt(mapDimensions);
                mapMeasures2MeasuresIndex = new MapDimensionBaseToInt(mapDimensions);
                listSelected = new ListDimensionBase(mapDimensions);

                int i = 0;
                // Only Normal and Time dimensions get consecutive indexes, in cube order; for
                // dimensions A, B, C these are 0, 1, 2.
                foreach (Dimension dim in cube.Dimensions)
                {
                    switch (dim.Type)
                    {
                        case DimensionType.Normal:
                        case DimensionType.Time:
                            mapDimension2DimensionIndex[dim] = i++;
                            break;
                    }
                }

                i = 0;
                // Measures are numbered separately, from 0, in the order of cube.Measures.
                foreach (Dimension dim in cube.Measures)
                {
                    mapMeasures2MeasuresIndex[dim] = i++;
                }
            }

            public ListDimensionBase ListSelected => listSelected;

            public int DimensionsCount { get; set; }

            /// <summary>
            /// Moves each column to the position of its requested field; columns past the requested
            /// count keep their relative order after them.
            /// </summary>
            public DataTable ReworkResultDT(DataTable dt)
            {
                var indexesInOriginalDTforTargetDT = getIndexesInOriginalDTForTargetDT();

                // Names are captured first because SetOrdinal shifts the other columns, while the
                // computed indexes refer to the raw order.
                var originalColumNames = new List<string>();
                foreach (DataColumn col in dt.Columns)
                {
                    originalColumNames.Add(col.ColumnName);
                }

                for (int i = 0; i < indexesInOriginalDTforTargetDT.Length; i++)
                {
                    dt.Columns[originalColumNames[indexesInOriginalDTforTargetDT[i]]].SetOrdinal(i);
                }

                return dt;
            }

            /// <summary>
            /// recebuild an index on the original result data table to retreive the correct columns order.
            /// </summary>
            public int[] getIndexesInOriginalDTForTargetDT()
            {
                var listSelectedDimensions = new ListDimensionBase(mapDimensions);
                var listSelectedMeasures = new ListDimensionBase(mapDimensions);
                // Entries are split by the type of their dimension; a type other than Normal, Time
                // or KeyFigure throws.
                foreach (var dim in listSelected)
                {
                    switch (((Dimension)dim).Type)
                    {
                        case DimensionType.Normal:
                        case DimensionType.Time:
                            // Key entries go in through their Dimension, so a dimension asked for
                            // both plain and with $ appears twice as the same wrapper.
                            listSelectedDimensions.Add((Dimension)dim);
                            break;
                        case DimensionType.KeyFigure:
                            listSelectedMeasures.Add(dim);
                            break;
                        default:
                            throwUnexpectedDimensionOrMeasure((Dimension)dim);
                            break;
                    }
                }

                Comparer1 comparer1 = new Comparer1(mapDimension2DimensionIndex);
                // Sorting by cube index yields the order in which the code takes the raw result to
                // present its dimension columns.
                listSelectedDimensions.Sort(comparer1);

                comparer1 = new Comparer1(mapMeasures2MeasuresIndex);
                listSelectedMeasures.Sort(comparer1);

                MapDimensionBaseToInt mapDimToIndexInOriginalDT = new MapDimensionBaseToInt(mapDimensions);
                int nbDimensons = listSelectedDimensions.Count;
                int indexInOriginalDimReturned = 0;
                for (int i = 0; i < nbDimensons; i++)
                {
                    var dim = listSelectedDimensions[i];
                    var dim2 = (Dimension)dim;
                    // Repeated wrappers keep their first index, so a dimension requested twice
                    // takes one slot.
                    if (!mapDimToIndexInOriginalDT.ContainsKey(dim))
                        mapDimToIndexInOriginalDT[dim2] = indexInOriginalDimReturned++;
                }

                // The code takes the raw layout to be the D distinct dimensions, then their D key
                // columns, then the measures, so measures start at 2 * D.
                int indexInOriginalMeaReturned = mapDimToIndexInOriginalDT.Count * 2;
                MapDimensionBaseToInt mapMeaToIndexInOriginalDT = new MapDimensionBaseToInt(mapDimensions);
                int nbMeasures = listSelectedMeasures.Count;
                for (int i = 0; i < listSelectedMeasures.Count; i++)
                {
                    mapMeaToIndexInOriginalDT[listSelectedMeasures[i]] = i;
                }

                // E.g. cube dimensions A, B, C and request $B, measure M2, A: sorted dimensions
                // A=0, B=1, D=2, measures start at 4, so the result is $B to 1 + 2 = 3, M2 to 4 +
                // 0 = 4, A to 0, giving [3, 4, 0].
                int nbVars = nbDimensons + nbMeasures;
                var indexesInOriginalDTForTargetDT = new int[nbVars];
                for (int i = 0; i < nbVars; i++)
                {
                    // The loop walks listSelected itself, whose length equals the two lists'
                    // counts combined, so the array keeps request order.
                    var selected = listSelected[i];
                    var dimension = (Dimension)selected;
                    switch (dimension.Type)
                    {
                        case DimensionType.Normal:
                        case DimensionType.Time:
                            // A key entry is not itself a key of the index map, so it goes through
                            // its Dimension to the shared wrapper and is offset by D into the key
                            // block.
                            if (selected is DimensionKey)
                                indexesInOriginalDTForTargetDT[i] = mapDimToIndexInOriginalDT[dimension] + indexInOriginalMeaReturned / 2;
                            else
                                indexesInOriginalDTForTargetDT[i] = mapDimToIndexInOriginalDT[selected];
                            continue;
                        case DimensionType.KeyFigure:
                            indexesInOriginalDTForTargetDT[i] = indexInOriginalMeaReturned + mapMeaToIndexInOriginalDT[selected];
                            continue;
                        default:
                            throwUnexpectedDimensionOrMeasure((Dimension)selected);
                            break;
                    }
                }

                return indexesInOriginalDTForTargetDT;
            }

            void throwUnexpectedDimensionOrMeasure(ERPConnect.BW.Dimension dimOrMeasure)
            {
                throw new ZalviRoSapClientDataException("Unexpected dimension or measure type", ZalviRoSapClientDataExceptionEnum.UnexpectedDimensionOrMeasureType);
            }

            /// <summary>
            /// Orders wrappers by the cube index stored in the given map; a wrapper without an
            /// index throws KeyNotFoundException.
            /// </summary>
            class Comparer1 : IComparer<DimensionBase>
            {
                MapDimensionBaseToInt mapDimOrMeas2DimOrMeasIndex;

                public Comparer1(MapDimensionBaseToInt mapDimOrMeas2DimOrMeasIndex)
                {
                    this.mapDimOrMeas2DimOrMeasIndex = mapDimOrMeas2DimOrMeasIndex;
                }

                public int Compare(DimensionBase x, DimensionBase y)
                {
                    // The indexes are small counts, so the subtraction cannot overflow and its
                    // sign gives the order.
                    return mapDimOrMeas2DimOrMeasIndex[x] - mapDimOrMeas2DimOrMeasIndex[y];
                }
            }
        }

        #endregion classes
    }
}
