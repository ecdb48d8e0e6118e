/*
 * Runs an RFC for a table path and returns its outputs as a reusable data reader. Execute splits
 * the path into an RFC name and an optional second level. It reuses an RFCFunction already stored
 * in the environment's MapExecutedRfcs, or else creates one, sets its export parameters from the
 * query's equality predicates, runs it and stores it, so later paths on the same RFC read the
 * stored results without another call. The second level picks the source: changings, imports, an
 * imported or changed structure, an imported or changed table, or a function table. A bare RFC
 * name gives the imports or the return structure. Each builder returns a DataTable with the
 * selected fields first and the position of the "<id>" pseudo-field, which Execute passes to
 * DataTableDataReader.
 */
namespace ZalviRo.Sap.Client.Data.Rfc.Extract
{
    using ZalviRo.D7Sql.Arguments.Execute.Generic;
    using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
    using System;
    using ZalviRo.Data.Reader.Reusable;
    using System.Data;
    using System.Collections.Generic;
    using static ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias;
    using Helper = ZalviRo.Sap.Client.Data.Helper;
    using DataTableDataReader = ZalviRo.D7Sql.Arguments.Execute.DataTableDataReader;
    using ZalviRo.Sap.ERPconnect;
    using ZalviRo.dordelix.Misc;
    using ZalviRo.dordelix.Globalization;

    using System.Linq;
    using ZalviRo.D7Sql.Arguments.Values;
    using ZalviRo.Data.Ddi.Common;
    using ZalviRo.Data;
    using ZalviRo.D7Sql.Arguments.Execute;

    /// <summary>   A result set.  </summary>
    internal class Data : ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract.DataBase, ZalviRo.D7Sql.Arguments.Execute.IExtractData
    {
        private R3connectionProvider r3ConnectionProvider;

        private R3connection cnx => r3ConnectionProvider.GetCnx();

        /// <summary>
        /// Supplies the shared map of executed RFCs, so executions are reused across every Data
        /// instance built with the same environment.
        /// </summary>
        private IDataEnv iDataEnv;
        public Data(ILevelsDefinitions levelsDefinitions, IR3connectionProvider cnxProvider, IDataEnv iDataEnv):base(levelsDefinitions)
        {
            this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.iDataEnv = iDataEnv;
        }
        public ZalviRo.Data.Reader.Reusable.IReusableDataReader Execute(OneTableData oneTableData)
        {
            var levelsArr = getMyLevelComponents(oneTableData);
            // Delimiters are removed so the components compare equal to plain RFC and parameter
            // names.
            levelsArr = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(levelsArr, '"');
            string levelTwo = null;
            int levelsArrLen = levelsArr.Length;

            string rfcFunctionName;
            // Only one or two components are valid. Any other count is rejected by
            // ThrowUnexpectedPath, and the explicit throw ends that branch so rfcFunctionName is
            // assigned on every path that continues.
            switch (levelsArrLen)
            {
                case 1:
                    rfcFunctionName = levelsArr[0];
                    break;
                case 2:
                    rfcFunctionName = levelsArr[0];
                    levelTwo = levelsArr[1];
                    break;
                default:
                    ZalviRoSapClientDataException.ThrowUnexpectedPath(oneTableData.TablePath);
                    throw new Exception();
            }

            RFCFunction rfcFunction;
            // The cache is keyed by RFC name alone. Once a name is stored, applyCriterias is not
            // run again for it, so predicates of later queries on the same RFC do not change the
            // stored results.
            if (iDataEnv.MapExecutedRfcs.ContainsKey(rfcFunctionName))
            {
                rfcFunction = iDataEnv.MapExecutedRfcs[rfcFunctionName];
            }
            else
            {
                rfcFunction = new RFCFunction(ERPconnect.RFCPersist.GetRFCFunction(cnx, rfcFunctionName, cnx.IsUnicode));

                // Parameters are set before Execute, and the function is stored only after Execute
                // returns, so a call that throws leaves no entry in the map.
                applyCriterias(rfcFunction, oneTableData);
                rfcFunction.Function.Execute();
                iDataEnv.MapExecutedRfcs[rfcFunctionName] = rfcFunction;
            }

            DataTable result = null;
            int idOrdinal = -1;

            levelsArrLen = levelsArr.Length;

            switch (levelsArrLen)
            {
                case 1:
                    var func = rfcFunction.Function;
                    // Without a return structure the bare RFC path yields one row of the scalar
                    // import values.
                    if(rfcFunction.StructureToUseAsReturnValueForRFC == null)
                    {
                        result = buildScalarsResultDT(rfcFunction, oneTableData, func.Imports, out idOrdinal);
                    }
                    else
                    {
                        var retStructure = (ERPConnect.RFCStructure)rfcFunction.StructureToUseAsReturnValueForRFC.ParamValue;
                        result = buildStructureResultDT(rfcFunction, oneTableData, retStructure, out idOrdinal);
                    }
                    break;
                case 2:
                    
                    // The fixed names are checked first with exact, case-sensitive comparison, so
                    // a structure or table literally named "changed" or "exported" is never
                    // reached through this path.
                    if (levelTwo == "changed")
                    {
                        var changings = rfcFunction.Function.Changings;
                        result = buildScalarsResultDT(rfcFunction, oneTableData, changings, out idOrdinal);
                    }
                    else if (levelTwo == "exported")
                    {
                        var imports = rfcFunction.Function.Imports;
                        result = buildScalarsResultDT(rfcFunction, oneTableData, imports, out idOrdinal);
                    }
                    else if (rfcFunction.MapNameToImportedOrChangedStructure.ContainsKey(levelTwo))
                    {
                        var retStructure = (ERPConnect.RFCStructure)rfcFunction.MapNameToImportedOrChangedStructure[levelTwo].ParamValue;
                        result = buildStructureResultDT(rfcFunction, oneTableData, retStructure, out idOrdinal);
                    }
                    else if (rfcFunction.MapNameImportedOrChangedTables.ContainsKey(levelTwo))
                    {
                        ERPConnect.RFCTable table;
                        // A changing parameter with this name takes precedence over an import of
                        // the same name.
                        var changedParam = rfcFunction.Function.Changings.Cast<ERPConnect.RFCParameter>().Where(data => data.Name == levelTwo).FirstOrDefault();
                        if (changedParam != null)
                        {
                            table = (ERPConnect.RFCTable)changedParam.ParamValue;
                        }
                        else {
                            table = (ERPConnect.RFCTable)rfcFunction.Function.Imports[levelTwo].ParamValue;
                        }
                        result = buildTableResultDT_V2(rfcFunction, oneTableData, table, out idOrdinal);
                    }
                    else
                    {
                        // Anything not matched above is looked up among the function's tables.
                        var table = rfcFunction.Function.Tables[levelTwo];
                        result = buildTableResultDT(rfcFunction, oneTableData, table, out idOrdinal);
                    }
                    // The table builders return -1 when "<id>" was not selected, and this turns it
                    // into int.MaxValue as the scalar and structure builders already do, so
                    // idOrdinal is never negative below.
                    if(-1 == idOrdinal) { idOrdinal = int.MaxValue; }                        
                    break;
            }

            // Every result column maps to itself; the "<id>" entry is added separately below.
            var mapSelectedFieldToActualFieldName = new MapSelectedFieldToActualFieldName();
            foreach (DataColumn dataColumn in result.Columns)
            {
                var colName = dataColumn.ColumnName;
                mapSelectedFieldToActualFieldName[colName] = colName;
            }

            var reader = new DataTableDataReader(mapSelectedFieldToActualFieldName, result);

            // With the conversions above this check always passes, so the "<id>" name is
            // registered and int.MaxValue is the ordinal when the query did not select it.
            if (0 <= idOrdinal)
            {
                string idName = "<id>";
                mapSelectedFieldToActualFieldName[idName] = idName;
                reader.IdName = idName;
                reader.IdOrdinal = idOrdinal;
            }
            return reader;
        }

        /// <summary>
        /// Predicate i pairs LeftFieldEqualPredicat[i], an export parameter name, with
        /// RightFieldEqualPredicat[i], its value, so the right-hand list must hold at least as many
        /// items as the left. The conversions run inside a SetResetCultureInfo scope that is
        /// disposed when the loop ends.
        /// </summary>
        private void applyCriterias(RFCFunction rfcFunction, OneTableData data)
        {
            using (new SetResetCultureInfo())
            {
                ERPConnect.RFCFunction rfcFunc = rfcFunction.Function;
                for (int i = 0; i < data.LeftFieldEqualPredicat.Count; i++)
                {
                    var leftString = data.LeftFieldEqualPredicat[i].RemoveDelimiterIfNeeded('"');
                    var rightTermValue = data.RightFieldEqualPredicat[i];
                    var parameter = rfcFunc.Exports[leftString];
                    var singleValue = (SingleValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(rightTermValue, ArgumentTypeEnum.Single, true);
                    var dstRFCType = parameter.Type;
                    
                    switch (dstRFCType)
                    {
                        case ERPConnect.RFCTYPE.DATE:
                            {
                                // DATE values are parsed from the standard text form and converted
                                // to the SAP date form with NetDate2SAPDate.
                                var date = ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(rightTermValue.Data.ToString());
                                parameter.ParamValue = ERPConnect.ConversionUtils.NetDate2SAPDate(date);
                            }
                            break;
                        case ERPConnect.RFCTYPE.TIME:
                            {
                                var time = ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(rightTermValue.Data.ToString());
                                // TIME values keep only hours, minutes and seconds, so 14:05:09
                                // becomes "140509".
                                parameter.ParamValue = time.ToString("HHmmss");
                            }
                            break;
                        default:
                            // Every other type receives the value's text as is.
                            parameter.ParamValue = rightTermValue.Data.ToString();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the selected fields to the front in query order, then copies the table with DATE
        /// and TIME columns retyped to DateTime and every value passed through SAPData2NetData. For
        /// example, selecting [A, &lt;id&gt;, B] puts A at 0 and B at 1 and returns idOrdinal 1,
        /// because "&lt;id&gt;" takes no column and later positions shift down by one. A selected
        /// field missing from the table raises KeyNotFoundException.
        /// </summary>
        private DataTable buildTableResultDT(RFCFunction rfcFunction, OneTableData oneTableData,
ERPConnect.RFCTable table, out int idOrdinal)
        {
            idOrdinal = -1;
            DataTable dataTable = table.ToADOTable();
            dataTable.TableName = buildResultTableName(oneTableData.TablePath);
            for (int i = 0; i < oneTableData.SelectedFields.Count; i++)
            {
                var fieldName = oneTableData.SelectedFields[i].RemoveDelimiterIfNeeded('"');
                if ("<id>" == fieldName)
                {
                    idOrdinal = i;
                    continue;
                }
                if (!dataTable.Columns.Contains(fieldName))
                {
                    throw new KeyNotFoundException("The [" + fieldName + "] field was not found.");
                }
                // Fields selected before "<id>" keep their index i, and fields after it use i - 1.
                dataTable.Columns[fieldName].SetOrdinal(i - (idOrdinal >= 0 ? 1 : 0));
            }
            var myDataTable = new DataTable(dataTable.TableName);
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                string colName = dataColumn.ColumnName;
                var rfcType = table.Columns[colName].Type;
                var type = dataColumn.DataType;
                if (ERPConnect.RFCTYPE.DATE == rfcType || ERPConnect.RFCTYPE.TIME == rfcType)
                {
                    type = typeof(DateTime);
                }
                var selectedDataColumn = new DataColumn(colName, type);
                myDataTable.Columns.Add(selectedDataColumn);
                selectedDataColumn.MaxLength = dataColumn.MaxLength;
                // Columns are added in source order, so the ordinal set here matches the source
                // column's position.
                selectedDataColumn.SetOrdinal(dataColumn.Ordinal);
                selectedDataColumn.AllowDBNull = dataColumn.AllowDBNull;
            }
            foreach (DataRow sourceRow in dataTable.Rows)
            {
                var newDataRow = myDataTable.NewRow();
                foreach (DataColumn column in myDataTable.Columns)
                {
                    string colName = column.ColumnName;
                    newDataRow[column.Ordinal] = Helper.SAPData2NetData(sourceRow[colName], column.DataType);
                }
                myDataTable.Rows.Add(newDataRow);
            }
            return myDataTable;
        }

        /// <summary>
        /// Used for imported or changed table parameters. Columns are built from the RFC column
        /// metadata and each row structure is converted with SAPData2NetData. The selected fields
        /// are then moved to the front and the table is copied once more with DATE and TIME columns
        /// as DateTime, as in buildTableResultDT.
        /// </summary>
        private DataTable buildTableResultDT_V2(RFCFunction rfcFunction, OneTableData oneTableData,
ERPConnect.RFCTable table, out int idOrdinal)
        {
            idOrdinal = -1;
            DataTable dataTable = new DataTable();
            dataTable.TableName = buildResultTableName(oneTableData.TablePath);

            foreach (ERPConnect.RFCTableColumn column in table.Columns)
            {
                Helper.RFCType2SqlDbType(column.Type, column.Length, column.Decimals, out _, out _);
                var dotNetType = Helper.RFCType2DotNetType(column.Type, column.Length, column.Decimals);
                var dataColumn = new DataColumn(column.Name, dotNetType);
                dataTable.Columns.Add(dataColumn);
            }

            foreach (ERPConnect.RFCStructure structure in table.Rows)
            {
                var newDataRow = dataTable.NewRow();
                foreach (DataColumn column in dataTable.Columns)
                {
                    string colName = column.ColumnName;
                    newDataRow[colName] = Helper.SAPData2NetData(structure[colName], column.DataType);
                }
                dataTable.Rows.Add(newDataRow);
            }

            for (int i = 0; i < oneTableData.SelectedFields.Count; i++)
            {
                var fieldName = oneTableData.SelectedFields[i].RemoveDelimiterIfNeeded('"');
                if("<id>" == fieldName)
                {
                    idOrdinal = i;
                    continue;
                }

                // There is no existence check here; a selected name with no column makes the
                // indexer return null, and SetOrdinal then throws NullReferenceException.
                dataTable.Columns[fieldName].SetOrdinal(i - (idOrdinal >= 0 ? 1 : 0));
            }
            var myDataTable = new DataTable(dataTable.TableName);
            foreach (DataColumn dataColumn in dataTable.Columns)
            {
                string colName = dataColumn.ColumnName;
                var rfcType = table.Columns[colName].Type;
                var type = dataColumn.DataType;
                if (ERPConnect.RFCTYPE.DATE == rfcType || ERPConnect.RFCTYPE.TIME == rfcType)
                {
                    type = typeof(DateTime);
                }
                var selectedDataColumn = new DataColumn(colName, type);
                myDataTable.Columns.Add(selectedDataColumn);
                selectedDataColumn.MaxLength = dataColumn.MaxLength;
                selectedDataColumn.SetOrdinal(dataColumn.Ordinal);
                selectedDataColumn.AllowDBNull = dataColumn.AllowDBNull;
            }
            foreach (DataRow sourceRow in dataTable.Rows)
            {
                var newDataRow = myDataTable.NewRow();
                foreach (DataColumn column in myDataTable.Columns)
                {
                    string colName = column.ColumnName;
                    // Values pass through SAPData2NetData a second time here, now from the already
                    // converted first table.
                    newDataRow[colName] = Helper.SAPData2NetData(sourceRow[colName], column.DataType);
                }
                myDataTable.Rows.Add(newDataRow);
            }
            return myDataTable;
        }

        /// <summary>
        /// Builds a single row from a parameter collection. Selected non-structure parameters
        /// become columns first, in query order, then every other non-structure parameter is
        /// appended. A selected structure parameter gets no column. For example, selecting [B,
        /// &lt;id&gt;] over parameters A, B, C gives columns B, A, C and idOrdinal 1.
        /// </summary>
        private DataTable buildScalarsResultDT(RFCFunction rfcFunction, OneTableData oneTableData,
        ERPConnect.RFCParameterCollection parameters, out int idOrdinal)
        {
            idOrdinal = -1;
            DataTable dataTable = new DataTable();
            dataTable.TableName = buildResultTableName(oneTableData.TablePath);
            // Despite its name, the dictionary is used only as a set of already added column
            // names, and every stored value is 1.
            var mapFieldNameToIdOrdinal = new System.Collections.Generic.Dictionary<string, int>();
            for (int i = 0; i < oneTableData.SelectedFields.Count; i++)
            {
                var fieldName = oneTableData.SelectedFields[i].RemoveDelimiterIfNeeded('"');
                if("<id>" == fieldName)
                {
                    idOrdinal = i;
                    continue;
                }
                var parameter = parameters[fieldName];
                var dotNetType = Helper.RFCType2DotNetType(parameter.Type, parameter.Length, parameter.Decimals);
                if (!parameter.IsStructure())
                {
                    var dataColumn = new DataColumn(fieldName, dotNetType);
                    dataTable.Columns.Add(dataColumn);
                    mapFieldNameToIdOrdinal[fieldName] = 1;
                }
            }
            foreach (ERPConnect.RFCParameter parameter in parameters)
            {
                var colName = parameter.Name;
                if (!parameter.IsStructure() && !mapFieldNameToIdOrdinal.ContainsKey(colName))
                {
                    var dotNetType = Helper.RFCType2DotNetType(parameter.Type, parameter.Length, parameter.Decimals);
                    var dataColumn = new DataColumn(colName, dotNetType);
                    dataTable.Columns.Add(dataColumn);
                }
            }
            var newDataRow = dataTable.NewRow();
            // Each non-structure parameter fills the column of the same name with its converted
            // value.
            foreach (ERPConnect.RFCParameter parameter in parameters)
            {
                if (!parameter.IsStructure())
                {
                    var column = dataTable.Columns[parameter.Name];
                    string colName = column.ColumnName;
                    object colValue = parameter.ParamValue;
                    newDataRow[colName] = Helper.SAPData2NetData(colValue, column.DataType);
                }
            }
            dataTable.Rows.Add(newDataRow);
            // When "<id>" was not selected, int.MaxValue is returned in place of -1.
            if(-1 == idOrdinal) { idOrdinal = int.MaxValue; }
            return dataTable;
        }

        /// <summary>
        /// Builds a single row from a structure, with selected fields first in query order and all
        /// remaining structure columns after them. Every structure column is filled from the
        /// structure's value under the same name.
        /// </summary>
        private DataTable buildStructureResultDT(RFCFunction rfcFunction, OneTableData oneTableData,
    ERPConnect.RFCStructure structure, out int idOrdinal)
        {
            idOrdinal = -1;
            DataTable dataTable = new DataTable();
            dataTable.TableName = buildResultTableName(oneTableData.TablePath);
            var mapFieldNameToIdOrdinal = new System.Collections.Generic.Dictionary<string, int>();
            for (int i = 0; i < oneTableData.SelectedFields.Count; i++)
            {
                var fieldName = oneTableData.SelectedFields[i].RemoveDelimiterIfNeeded('"');
                if("<id>" == fieldName)
                {
                    idOrdinal = i;
                    continue;
                }
                // Selected names are looked up among the structure's columns.
                var parameter = structure.Columns[fieldName];
                var dotNetType = Helper.RFCType2DotNetType(parameter.Type, parameter.Length, parameter.Decimals);
                var dataColumn = new DataColumn(fieldName, dotNetType);
                dataTable.Columns.Add(dataColumn);
                mapFieldNameToIdOrdinal[fieldName] = 1;
            }
            foreach (ERPConnect.RFCTableColumn column in structure.Columns)
            {
                var colName = column.Name;
                if (!mapFieldNameToIdOrdinal.ContainsKey(colName))
                {
                    var dotNetType = Helper.RFCType2DotNetType(column.Type, column.Length, column.Decimals);
                    var dataColumn = new DataColumn(colName, dotNetType);
                    dataTable.Columns.Add(dataColumn);
                }
            }
            var newDataRow = dataTable.NewRow();
            foreach (ERPConnect.RFCTableColumn column in structure.Columns)
            {
                var dataColumn = dataTable.Columns[column.Name];
                string colName = dataColumn.ColumnName;
                object colValue = structure[colName];
                newDataRow[colName] = Helper.SAPData2NetData(colValue, dataColumn.DataType);
            }
            dataTable.Rows.Add(newDataRow);
            if(-1 == idOrdinal) { idOrdinal = int.MaxValue; }
            return dataTable;
        }
    }
}
