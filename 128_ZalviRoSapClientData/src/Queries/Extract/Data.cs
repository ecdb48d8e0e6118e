/*
 * Runs a saved query for one table path and returns the result as a reusable data reader. A
 * two-part path (query group and query name) executes the query. First it resets the cached
 * query's selections and variant, then turns the equality predicates into MaxRows, a variant or
 * selection ranges. The result table is then retyped and reordered. A three-part path ending in
 * "variants" instead calls the remote catalog function and lists the query's variants as Value and
 * Meaning rows.
 */
namespace ZalviRo.Sap.Client.Data.Queries.Extract
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using ZalviRo.Data;
  using ZalviRo.Data.Reader.Reusable;
  using ZalviRo.D7Sql.Arguments;
  using ZalviRo.D7Sql.Arguments.Execute;
  using static ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias;
  using Helper = ZalviRo.Sap.Client.Data.Helper;
  using DataTableDataReader = ZalviRo.D7Sql.Arguments.Execute.DataTableDataReader;
  using ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract;
  using ZalviRo.D7Sql.Arguments.Execute.Export;
  using ZalviRo.D7Sql.Arguments.Values;
  using ZalviRo.dordelix.Collections;
  using ZalviRo.dordelix.Globalization;

  using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
  using ERPConnect;
  using ERPConnect.Queries;

  using ZalviRo.Sap.Client.Data.Queries;
  using Query = ZalviRo.Sap.Client.Data.Queries.Query;
  using ZalviRo.Sap.ERPconnect;

  internal class Data : DataBase, IExtractData
  {
    // delclaration
    R3connectionProvider r3ConnectionProvider;
    /// <summary>
    /// Supplies the GlobalArea flag, which selects the global or the local query area both for the
    /// cache lookup and for the variant catalog call.
    /// </summary>
    private IDataEnv iDataEnv;

    // initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    // constructors
    public Data(ILevelsDefinitions levelsDefinitions, IR3connectionProvider cnxProvider, IDataEnv iDataEnv)
      : base(levelsDefinitions)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);
      this.iDataEnv = iDataEnv;
    } // Data

    /// <summary>
    /// table: "$Project$Date"
    /// </summary>
    /// <param name="oneTableData"></param>
    /// <returns></returns>
    public IReusableDataReader Execute(OneTableData oneTableData)
    {
      // The path components, such as group and query, have their double-quote delimiters removed
      // before the switch.
      string[] components = base.getMyLevelComponents(oneTableData);
      components = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(components, '"');

      string queryGroup;
      string queryName;

      switch (components.Length)
      {
        case 2:
          queryGroup = components[0];
          queryName = components[1];
          break;
        case 3:
          {
            queryGroup = components[0];
            queryName = components[1];
            if (components[2] != "variants") ZalviRoSapClientDataException.ThrowUnexpectedPath(oneTableData.TablePath);
          }
          break;
        default:
          // Any other component count is rejected. The trailing throw keeps queryGroup and
          // queryName definitely assigned for the code after the switch.
          ZalviRoSapClientDataException.ThrowUnexpectedPath(oneTableData.TablePath);
          throw new Exception();
      }

      // The query comes from a cache, so it can carry ranges, a variant and MaxRows from an
      // earlier call. The execute branch therefore resets it first.
      Query query = cnx.SapQueryDefinitionCache.GetQuery(iDataEnv.GlobalArea, queryGroup, queryName);




      if (components.Length == 3)
      {
        /* RECUP DES DONNEES */
        ERPConnect.RFCFunction RFCF = RFCPersist.GetRFCFunction(cnx, "RSAQ_REMOTE_QUERY_CALL_CATALOG", cnx.IsUnicode); // don't change name : name of remote function is also name of rfcfunction

        if (iDataEnv.GlobalArea)
        {
          // WORKSPACE is "G" for the global area and a single space for the local one.
          RFCF.Exports["WORKSPACE"].ParamValue = "G";
        }
        else
        {
          RFCF.Exports["WORKSPACE"].ParamValue = " ";
        }

        RFCF.Exports["GENERIC_USERGROUP"].ParamValue = queryGroup;
        RFCF.Exports["GENERIC_QUERYNAME"].ParamValue = queryName;

        RFCF.Execute();

        RFCTable rfcRawData = RFCF.Tables["QUERYCATALOG"];


        /* DEFINITION DU DATATABLE */
        System.Data.DataTable resultTable = new System.Data.DataTable();
        string resultTableName = base.buildResultTableName(oneTableData.TablePath);
        resultTable.TableName = resultTableName;

        // Columns follow the selected fields with delimiters removed, and all are typed as string.
        foreach (string field in oneTableData.SelectedFields)
        {
          string fieldName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field, '"');
          DataColumn column = resultTable.Columns.Add(fieldName, typeof(System.String));
          column.AllowDBNull = true;
        }

        /* REMPLISSAGE */
        foreach (RFCStructure record in rfcRawData.Rows)
        {
          DataRow dr = resultTable.NewRow();

          // Each row writes Value and Meaning by name, so the selected fields must include both.
          // Any other selected column stays null.
          dr["Value"] = record["VARIANT"];
          dr["Meaning"] = record["VTEXT"];

          resultTable.Rows.Add(dr);
        }

        /* MAPPING*/
        MapSelectedFieldToActualFieldName map = new MapSelectedFieldToActualFieldName();
        // The map is an identity map for the two fixed column names.
        map["Value"] = "Value";
        map["Meaning"] = "Meaning";

        return new DataTableDataReader(map, resultTable);
      }
      else
      {
        // reset
        resetQueryParameters(query);

        // select fields
        selectFields(query, oneTableData);

        // criterias
        applyCriterias(query, oneTableData);

        // execute
        query.Execute();
        DataTable resultTable = query.Result;
        resultTable.TableName = base.buildResultTableName(oneTableData.TablePath);

        // rework console : we need all the column for query execution. user man only selected the one he needs. we have to rework the resulting datatable after each execution
        resultTable = reworkResultDT(query, oneTableData, resultTable);

        // get the mapping fields
        MapSelectedFieldToActualFieldName actualMapFied = new MapSelectedFieldToActualFieldName();
        // The reader resolves selected names through the query's own field-name map as it stands
        // after execution.
        MergeDictionaries.Merge(actualMapFied, query.MapFieldsNameToFieldsNameAfterExecution);

        // return datatable
        return new DataTableDataReader(actualMapFied, resultTable);

      }

    } // Execute

    private void resetQueryParameters(Query query)
    {
      query.MaxRows = 0;
      unselectAll(query);
      clearAllVariables(query);
      // The variant is cleared last, after MaxRows, selections and variables have been reset.
      clearVariant(query);

    } // resetQueryParameters

    private void unselectAll(Query query)
    {
    } // unselectAll
    private void clearAllVariables(Query query)
    {
      clearAllVariables(query.SelectionParameters);
    }

    private void clearAllVariables(QuerySelectionParameterCollection selectionParameters)
    {
      // Only the ranges are cleared; the selection parameters themselves stay in the collection.
      foreach (QuerySelectionParameter selectionParameter in selectionParameters)
      {
        // clear
        selectionParameter.Ranges.Clear();
      }
    } // clearAllVariables

    private void clearVariant(Query query)
    {
      // query.Variant = null; doesn't clear the variant
      query.Variant = String.Empty;
    } // clear variant

    private void selectFields(Query query, OneTableData data)
    {
    } // selectFields


    /// <summary>
    /// Left and right predicate lists are parallel, so index i in one pairs with index i in the
    /// other. "MaxRows" and "Variant" are reserved names, each accepted at most once; every other
    /// name must be a selection parameter of the query. For example, MaxRows = 100 sets
    /// query.MaxRows to 100, and a second MaxRows throws.
    /// </summary>
    private void applyCriterias(Query query, OneTableData data)
    {
      using (new SetResetCultureInfo())
      {
        Dictionary<string, int> fieldsData = new Dictionary<string, int>();
        bool maxRowsAssigned = false;
        bool variantAssigned = false;

        for (int index = 0; index < data.LeftFieldEqualPredicat.Count; ++index)
        {
          string leftField = data.LeftFieldEqualPredicat[index];
          leftField = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(leftField, '"');

          IValue rightField = data.RightFieldEqualPredicat[index];

          if ("MaxRows" == leftField)
          {
            if (maxRowsAssigned) throw new ZalviRoSapClientDataException("MaxRows cannot be defined twice");
            SingleValue value = (SingleValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(rightField, ArgumentTypeEnum.Single, false);
            // The value's text must parse as an integer, or int.Parse throws.
            query.MaxRows = int.Parse(value.Data.ToString());
            maxRowsAssigned = true;
          }
          else if ("Variant" == leftField)
          {
            if (variantAssigned) throw new ZalviRoSapClientDataException("variants cannot be defined twice");
            SingleValue value = (SingleValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(rightField, ArgumentTypeEnum.Single, false);
            query.Variant = value.Data.ToString();
            variantAssigned = true;
          }
          else
          {
            // A name that is not a selection parameter of the query is passed on as given.
            QuerySelectionParameter selectionParameter = query.SelectionParameters[leftField];

            try
            {
              manageValue(rightField, selectionParameter);
            }
            catch (CnDD7SqlArgumentsException e)
            {
              throw new ZalviRoSapClientDataException("Error while assigning variable [" + leftField + "]", e, ZalviRoSapClientDataExceptionEnum.Generic);
            }

            fieldsData[leftField] = 1;
          } // else
        } // foreach
      } // using
    } // applyCriterias

    /// <summary>
    /// Only Parameter and SelectOption kinds receive values; for any other kind the value is
    /// ignored without an error. Each argument type adds one or more entries to the parameter's
    /// Ranges.
    /// </summary>
    private void manageValue(IValue value, QuerySelectionParameter selectionParameter)
    {
      // check compatibility
      switch (selectionParameter.Kind)
      {
        case Kind.Parameter:
        case Kind.SelectOption:
          {
            switch (value.ArgumentType)
            {
              case ArgumentTypeEnum.Single: manageSingle(value, selectionParameter); break;
              case ArgumentTypeEnum.SinglesList: manageSinglesList(value, selectionParameter); break;
              case ArgumentTypeEnum.Range: manageRange(value, selectionParameter); break;
              case ArgumentTypeEnum.RangesList: manageRangeList(value, selectionParameter); break;
              case ArgumentTypeEnum.Complex: manageComplex(value, selectionParameter); break;
              default:
                ZalviRoSapClientDataException.ThrowUnsupportedArgumentType(value.ArgumentType);
                break;
            } // switch (value.ArgumentType)
          }
          break;
      } // switch (selectionParameter.Kind)
    } // manageValue

    /// <summary>
    /// select-option single
    /// </summary>
    /// <param name="value"></param>
    /// <param name="selectionParameter"></param>
    private void manageSingle(IValue value, QuerySelectionParameter selectionParameter)
    {
      // Adds the single value's text as one range entry.
      selectionParameter.Ranges.Add(value.Data.ToString());
    } // manageSingle

    /// <summary>
    ///select-option list
    /// </summary>
    /// <param name="value"></param>
    /// <param name="selectionParameter"></param>
    private void manageSinglesList(IValue value, QuerySelectionParameter selectionParameter)
    {
      // Each list element becomes its own entry, so a list of three values adds three entries.
      System.Collections.Generic.IList<object> _list = ((SingleValueList)value).GetValuesList();
      foreach (object oneValue in _list)
      {
        selectionParameter.Ranges.Add(oneValue.ToString());
      }
    } // manageSinglesList

    /// <summary>
    ///select-option on range
    /// </summary>
    private void manageRange(IValue value, QuerySelectionParameter selectionParameter)
    {
      OneValueRange oneValueRange = ((ValueRange)value).GetOneValueRange();
      manageRange(oneValueRange, selectionParameter);
    } // manageRange

    private void manageRange(OneValueRange oneValueRange, QuerySelectionParameter selectionParameter)
    {
      // Each range becomes one Include/Between entry from Low to High, both converted to text.
      selectionParameter.Ranges.Add(Sign.Include, RangeOption.Between, oneValueRange.Low.ToString(), oneValueRange.High.ToString());
    } // manageRange

    /// <summary>
    ///select-option on range list
    /// </summary>
    private void manageRangeList(IValue value, QuerySelectionParameter selectionParameter)
    {
      // Adds one Between entry per range in the list.
      System.Collections.Generic.IList<OneValueRange> _list = ((ValueRangeList)value).GetValueRangeList();
      foreach (OneValueRange oneValueRange in _list)
      {
        manageRange(oneValueRange, selectionParameter);
      }
    } // manageRangeList

    /// <summary>
    ///select-option on : single:range:single...
    /// </summary>
    private void manageComplex(IValue value, QuerySelectionParameter selectionParameter)
    {
      // Each element of a complex value, whether a single, a list, a range or a nested complex, is
      // handled by manageValue again, so nesting recurses until only plain values remain.
      ComplexValue complexValue = (ComplexValue)ZalviRo.D7Sql.Arguments.Values.Helper.TransformArgument(value, ArgumentTypeEnum.Complex, true);
      System.Collections.Generic.IList<IValue> _list = complexValue.GetIValueList();
      foreach (IValue value2 in _list)
      {
        manageValue(value2, selectionParameter);
      }
    } // manageComplex

    /// <summary>
    /// Builds a table with one column per mapped field name. A column takes DateTime when its ABAP
    /// type maps to DateTime, and otherwise keeps the source column's type, max length and
    /// nullability. Every row is copied through SAPData2NetData into the column's type. Finally the
    /// selected fields are moved to ordinals 0, 1, 2 and so on in selection order, so unselected
    /// columns end up after them.
    /// </summary>
    private DataTable reworkResultDT(Query query, OneTableData oneTableData, DataTable dt)
    {
      DataTable result = new DataTable(dt.TableName);

      foreach (string field in query.MapFieldsNameToFieldsNameAfterExecution.Values)
      {
        QueryField queryField = query.Fields[field];
        Type columnType = Helper.ABAPType2DotNetType(queryField.ABAPType, queryField.Length, queryField.Decimals);

        DataColumn sourceColumn = dt.Columns[field];
        Type columnType2 = sourceColumn.DataType;

        if (typeof(DateTime) == columnType)
        {
          string fieldLogical = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field, '"');
          columnType2 = typeof(DateTime);
        }

        // The target column is named after the field, so the row copy below can read the same name
        // from the source table.
        DataColumn column = result.Columns.Add(field, columnType2);
        column.MaxLength = sourceColumn.MaxLength;
        column.AllowDBNull = sourceColumn.AllowDBNull;
      } // foreach

      // init from query

      foreach (DataRow inputDR in dt.Rows)
      {
        DataRow resultDR = result.NewRow();
        foreach (DataColumn column in result.Columns)
        {
          string columnName = column.ColumnName;
          object cellValue = inputDR[columnName];
          resultDR[columnName] = Helper.SAPData2NetData(cellValue, column.DataType);
        } // foreach (DataColumn column in result.Columns)
        result.Rows.Add(resultDR);
      } // foreach (DataRow inputDR in dt.Rows)

      // order columns

      List<string> currentSequence = new List<string>();
      foreach (DataColumn column in result.Columns)
      {
        currentSequence.Add(column.ColumnName);
      }

      // Each selected logical name must be a key of the field map. For example, selecting B then A
      // with B→F2 and A→F1 puts F2 at ordinal 0 and F1 at ordinal 1.
      for (int index = 0; index < oneTableData.SelectedFields.Count; ++index)
      {
        string fieldLogical = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(oneTableData.SelectedFields[index], '"');
        string fieldActual = query.MapFieldsNameToFieldsNameAfterExecution[fieldLogical];
        result.Columns[fieldActual].SetOrdinal(index);
      } // for (int index = 0; index < oneTableData.SelectedFields.Count; ++index)
      return result;
    } // reworkResultDT
  }
}
