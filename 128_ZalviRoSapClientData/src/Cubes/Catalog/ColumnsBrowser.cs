/*
 * Builds the column list that the catalog shows for a cube-related table, choosing the columns by
 * the table's catalog item type. GetColumns hands the table to getColumns. For most types
 * getColumns first asks a per-path cache helper for a stored list. Otherwise it reads the cube
 * definition over the connection and turns dimensions, measures or BW variables into column
 * definitions of the generic type. Lookup tables for a single variable, dimension or hierarchy get
 * a fixed set of member columns from addVariableOrDimensionVirtualTableColumns. A freshly built
 * list is handed to the cache helper before it is returned, while a cache hit returns at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ERPConnect;
using ERPConnect.BW;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data;
using ZalviRo.dordelix.Misc;

using ZalviRo.Sap.Client.Data;
using ZalviRo.Sap.Client.Data.Catalog;
using ZalviRo.Sap.Client.Data.Catalog.Caching;
using OptionsEnum = ZalviRo.Sap.Client.Data.Catalog.OptionsEnum;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
using System.Data;
using ZalviRo.D7Sql.Arguments;
using ZalviRo.Sap.Client.Data.D7Sql;
using IArgumentsHelperImpl = ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl;
using DataHelper = ZalviRo.Data.Helper;
using GenericHelper = ZalviRo.Data.Catalog.Generic.Helper;


namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
  /// <summary>
  /// Generic over the concrete column-definition type so that
  /// GenericHelper.CreateNewOneColumnDefinition can create it; the new() constraint is what allows
  /// that.
  /// </summary>
  internal class ColumnsBrowser<TIOneColumnDefinition> : IColumnsBrowser
    where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
  {
    /// <summary>
    /// Read only by getCubeERPConnectPath, which passes it to Helper.GetCubeERPConnectPath together
    /// with the path components.
    /// </summary>
    IArgumentsHelperImpl argumentHlp = new IArgumentsHelperImpl();

    private R3connectionProvider r3ConnectionProvider;
    /// <summary>
    /// Each access calls GetCnx on the provider, so every use of cnx below goes through whatever
    /// connection the provider returns at that moment.
    /// </summary>
    private R3connection cnx { get { return this.r3ConnectionProvider.GetCnx(); } }

    private OptionsEnum options;
    /// <summary>
    /// True when the FlatCubeList bit is set in the option flags given to the constructor.
    /// </summary>
    private bool flatCubeList { get { return (this.options & OptionsEnum.FlatCubeList) != 0; } }

    public ColumnsBrowser(IR3connectionProvider cnxProvider, OptionsEnum options)
    {
      // The caller's provider is wrapped in an R3connectionProvider, which is the object the cnx
      // property reads from.
      this.r3ConnectionProvider = new R3connectionProvider(cnxProvider);
      this.options = options;
    }

    public IColumnsList GetColumns(IOneTableDefinition table)
    {
      return this.getColumns(table);
    }

    private IColumnsList getColumns(IOneTableDefinition table)
    {
      #region Fill the result list with the columns (table definition)
      var ret = new IColumnsListImpl();
      // Splits the table path on dots, with double quotes as the quote character, so quoted
      // segments stay whole; the lookup cases read the last one or two components as variable,
      // dimension or hierarchy names.
      var components = DataHelper.SplitPath(table.Path, '.', '"');
      var componentsCount = components.Length;
      // The cache helper is keyed on the table path and the browser options; each case picks which
      // cache option to read, and a built list is stored through SetData at the end.
      var cacheHelper = new Helper<IColumnsList>(this.cnx.CatalogCache, this.options, table.Path);

      #region Data cube itself
      // Converts the table's type value, whatever enum type it belongs to, into its int value so
      // it can be matched against the CatalogItemTypeEnum constants below. A type that matches no
      // case leaves the list empty, and that empty list is still cached and returned.
      var tableType = (int)Enum.ToObject(table.Type.GetType(), table.Type);
      switch (tableType)
      {
        //Data cube itself
        case (int)CatalogItemTypeEnum.DataCube:
          {
            IOneColumnDefinition column;
            // A cube node exposes a single VarChar column of length 32700 named Mdx, described as
            // the generated MDX query for the path. No cache lookup is made for this case, but the
            // list still goes through SetData below.
            column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Dimension, SqlDbType.VarChar, 32700, 0, DataHelper.AddDelimiter("Mdx"), "Generated MDX query for [" + table.Path + "]");
            ret.Add(column);          
            break;
          }
        #endregion
        // The four element levels list every dimension and every measure of the cube, and they
        // share one body.
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryElements:
        case (int)CatalogItemTypeEnum.ArtificialLevelMdxElements:
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryElementsForEdit:
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryDimensionElementsForEdit:
          {
            // Only ArtificialLevelMdxElements reads CacheCubeFilterMdxDimensionColumnsList; the
            // three other types read CacheCubeFilterDimensionColumnsList.
            var ret1 = cacheHelper.GetCachedData(tableType == (int)CatalogItemTypeEnum.ArtificialLevelMdxElements ? OptionsEnum.CacheCubeFilterMdxDimensionColumnsList : OptionsEnum.CacheCubeFilterDimensionColumnsList);
            // A cache hit returns at once and skips the SetData call at the end.
            if (ret1 != null)
            {
              return ret1;
            }

            // The table is resolved into an ERPConnect cube path, and the cube is fetched through
            // the connection's cube definition cache.
            var path = Helper.GetCubeERPConnectPath(table);
            var cube = this.cnx.SapCubeDefinitionCache.GetCube(path);

            foreach (Dimension dimension in cube.Dimensions)
            {
              // Dimension columns here are named by the dimension's unique name with delimiters
              // added, and are always VarChar of length 255.
              var column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                table, 
                ColumnTypeEnum.Dimension,
                SqlDbType.VarChar,
                255,
                0,
                DataHelper.AddDelimiter(dimension.UniqueName),
                dimension.Description
                );

              ret.Add(column);
            }

            // Measures are enumerated as Dimension objects too; each becomes a Measure column
            // whose SQL type comes from its BW data type.
            foreach (Dimension measure in cube.Measures)
            {
              // A null data type becomes an empty string and the text is upper-cased, so quan
              // matches QUAN. Any type not listed, including the empty one, keeps the VarChar(255)
              // defaults set next.
              var dataType = Converter.DefaultIfNull(measure.DataType, string.Empty).ToString().ToUpper();
              var sqlType = SqlDbType.VarChar;
              int length = 255;
              int scale = 0;
              switch (dataType)
              {
                case "DEC":
                case "FLTP":
                case "QUAN":
                case "CURR":
                  // Example: a CURR measure with Decimals 2 becomes Float with length 15 and scale
                  // 2.
                  sqlType = SqlDbType.Float;
                  length = 15;
                  scale = measure.Decimals;
                  break;
                case "INT4":
                  // INT4 maps to Int with length 4, while INT2 and INT1 below map to Int with
                  // length 2.
                  sqlType = SqlDbType.Int;
                  length = 4;
                  scale = 0;
                  break;
                case "INT2":
                case "INT1":
                  sqlType = SqlDbType.Int;
                  length = 2;
                  scale = 0;
                  break;
              }

              var column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                table,
                ColumnTypeEnum.Measure,
                sqlType,
                length,
                scale,
                DataHelper.AddDelimiter(measure.UniqueName),
                measure.Description
                );

              ret.Add(column);
            }

            break;
          }

        // Variable level: the cube's BW variables become parameter columns, followed by one column
        // per dimension.
        case (int)CatalogItemTypeEnum.ArtificialLevelBexVariables:
          {
            // This case and the three lookup cases below all read the same
            // CacheCubeQueryColumnsList option.
            var ret1 = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryColumnsList);
            if (ret1 != null)
            {
              return ret1;
            }

            var path = Helper.GetCubeERPConnectPath(table);
            var cube = this.cnx.SapCubeDefinitionCache.GetCube(path);

            #region Variables
            foreach (BWVariable variable in cube.Variables)
            {
              // Collects the variable's requirement, type, selection type, ranges and referenced
              // dimension; Optional is the negation of Required.
              var info = new VariableInformation()
              {
                Optional = !variable.Required,
                VariableType = variable.Type,
                SelectionType = variable.SelectionType,
                ComplexRanges = variable.ComplexRanges,
                ReferencedDimension = variable.ReferenceDimensionName
              };

              // Example: a required variable with caption C and selection type S gets the
              // description "[Bex] C; S (Required)".
              var description = "[Bex] " + variable.Caption + "; " + variable.SelectionType.ToString();
              if (variable.Required == true)
              {
                description += " (Required)";
              }

              // Only hierarchy variables are declared numeric, as Float of length 15; all others
              // are VarChar of length 255.
              var isNumeric = variable.Type == BWVariableType.Hierarchy;
              var column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                table,
                ColumnTypeEnum.Parameter,
                isNumeric ? SqlDbType.Float : SqlDbType.VarChar,
                isNumeric ? 15 : 255,
                isNumeric ? 0 : 0,
                DataHelper.AddDelimiter(variable.Name),
                description
                );

              // The collected details travel with the column in its Extra bag under the
              // ElementInfo key.
              column.Extra["ElementInfo"] = info;
              ret.Add(column);
            }
            #endregion

            #region Dimensions
            foreach (Dimension dimension in cube.Dimensions)
            {
              // Unlike the element levels, dimensions here are named by Name rather than
              // UniqueName, and the description always names AnySingleValue as the selection type.
              var column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(
                table,
                ColumnTypeEnum.Dimension,
                SqlDbType.VarChar,
                255,
                0,
                DataHelper.AddDelimiter(dimension.Name),
                   "[Mdx] " + dimension.Description + "; " + BWVariableSelectionType.AnySingleValue.ToString()
                );
              ret.Add(column);
            }
            #endregion

            break;
          }
          
        //Lookup
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryVariable:
          {
            var ret1 = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryColumnsList);
            if (ret1 != null)
            {
              return ret1;
            }

            var path = Helper.GetCubeERPConnectPath(table);
            // The variable name is the last path component with its double quotes removed; the
            // variable found under that name decides the type of the MemberName column.
            var varName = DataHelper.RemoveDelimiterIfNeeded(components[components.Length - 1], '"');
            var variable = this.cnx.SapCubeDefinitionCache.GetCube(path).Variables[varName];
            var isNumeric = variable.Type == BWVariableType.Hierarchy;
            // A hierarchy variable makes MemberName numeric; the other four lookup columns keep
            // their fixed types.
            this.addVariableOrDimensionVirtualTableColumns(ret, table, isNumeric);
            break;
          }

        //Lookup
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryDimension:
        // Dimension lookups, including those for a dimension hierarchy, always use a VarChar
        // MemberName and the default column order.
        case (int)CatalogItemTypeEnum.ArtificialLevelBexQueryDimensionHierarchy:
          {
            var ret1 = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryColumnsList);
            if (ret1 != null)
            {
              return ret1;
            }

            var path = Helper.GetCubeERPConnectPath(table);
            // The dimension name is the last path component without its quotes.
            var dimName = DataHelper.RemoveDelimiterIfNeeded(components[components.Length - 1], '"');
            var dimension = this.cnx.SapCubeDefinitionCache.GetCube(path).Dimensions[dimName];
            var isNumeric = false;
            this.addVariableOrDimensionVirtualTableColumns(ret, table, isNumeric);
            break;
          }
        //Lookup
        case (int)CatalogItemTypeEnum.ArtificialLevelMdxQueryDimension:
        // MDX dimension lookups take the dimension and hierarchy names from the last two path
        // components, so the path must have at least two; with fewer, the index throws
        // IndexOutOfRangeException.
        case (int)CatalogItemTypeEnum.ArtificialLevelMdxQueryDimensionHierarchy:
          {
            var ret1 = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryColumnsList);
            if (ret1 != null)
            {
              return ret1;
            }

            var path = Helper.GetCubeERPConnectPath(table);
            var dimName = DataHelper.RemoveDelimiterIfNeeded(components[components.Length - 2], '"');
            var hierName = DataHelper.RemoveDelimiterIfNeeded(components[components.Length - 1], '"');
            var hier = this.cnx.SapCubeDefinitionCache.GetCube(path).Dimensions[dimName].Hierarchies[hierName];
            var isNumeric = false;
            // The MDX hierarchy lookups are the only callers here that ask for the reordered
            // columns.
            this.addVariableOrDimensionVirtualTableColumns(ret, table, isNumeric, true);
            break;
          }
      }
      #endregion

      // Reached only for freshly built lists, including the cube case and unmatched types, which
      // never read the cache.
      cacheHelper.SetData(ret);
      return ret;
    }

    /// <summary>
    /// This overload keeps the standard column order.
    /// </summary>
    private void addVariableOrDimensionVirtualTableColumns(IColumnsList ret, IOneTableDefinition table, bool isNumeric)
    {
      addVariableOrDimensionVirtualTableColumns(ret, table, isNumeric, false);
    }

    /// <summary>
    /// Always adds five lookup columns in this order: MemberName, UniqueName, ParentUniqueName,
    /// MemberCaption, ZalviRoMemberLevel. When reordering is asked for, UniqueName and
    /// MemberCaption move to the front, so the order becomes UniqueName, MemberCaption, MemberName,
    /// ParentUniqueName, ZalviRoMemberLevel.
    /// </summary>
    private void addVariableOrDimensionVirtualTableColumns(IColumnsList ret, IOneTableDefinition table, bool isNumeric, bool makeUniqueNameAndMemberCaptionTheFirstColumns)
    {
      IOneColumnDefinition column;

      // MemberName is the only column whose type follows isNumeric: Float(15) for numeric lookups,
      // VarChar(255) otherwise.
      column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Field, isNumeric ? SqlDbType.Float : SqlDbType.VarChar, isNumeric ? 15 : 255, isNumeric ? 0 : 0, DataHelper.AddDelimiter("MemberName"), "");
      ret.Add(column);
      column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Field, SqlDbType.VarChar, 255, 0, DataHelper.AddDelimiter("UniqueName"), "");
      ret.Add(column);
      column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Field, SqlDbType.VarChar, 255, 0, DataHelper.AddDelimiter("ParentUniqueName"), "");
      ret.Add(column);
      column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Field, SqlDbType.VarChar, 255, 0, DataHelper.AddDelimiter("MemberCaption"), "");
      ret.Add(column);
      // The member level column is Int of length 4.
      column = GenericHelper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, ColumnTypeEnum.Field, SqlDbType.Int, 4, 0, DataHelper.AddDelimiter("ZalviRoMemberLevel"), "");
      ret.Add(column);

      if (makeUniqueNameAndMemberCaptionTheFirstColumns)
      {
        // Reordering works by position in ret as a whole, so it relies on ret holding only these
        // five columns on entry; every caller here passes a freshly created, empty list.
        var originalOrder = new List<IOneColumnDefinition>();
        originalOrder.AddRange(ret);

        ret.Clear();
        // Indices 1 and 3 are UniqueName and MemberCaption in the order just built.
        ret.Add(originalOrder[1]);
        ret.Add(originalOrder[3]);
        var n = -1;
        // The loop copies the remaining columns in their original order and skips positions 1 and
        // 3, which were already added, giving five columns with no duplicates.
        foreach (var col in originalOrder)
        {
          n++;
          switch (n)
          {
            case 1:
              continue;
            case 3:
              continue;
            default:
              ret.Add(col);
              break;
          }
        }
      }
    }


    /// <summary>
    /// Resolves a cube path from raw path components using the shared arguments helper.
    /// </summary>
    private string getCubeERPConnectPath(string[] components)
    {
      return Helper.GetCubeERPConnectPath(components, this.argumentHlp);
    }
  }
}
