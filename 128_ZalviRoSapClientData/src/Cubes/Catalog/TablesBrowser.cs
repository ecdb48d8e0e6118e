/*
 * Lists SAP BW catalog entries that match a dotted mask: info areas, cubes, ODS objects, queries,
 * and the virtual parameters, mdx, variable, dimension and hierarchy tables below them. GetTables
 * chooses between two walks based on the options: the hierarchical getTables, which starts at info
 * areas, and getFlatTables, which starts at cubes. Each walk parses the mask with ProcessMask and,
 * when the last component is a wildcard, turns it into the local filter. It then decides what to
 * list, reads it from the connection browsers, the RFC functions or the cube definition cache, and
 * stores the result through the caching helper. The two RFC function objects are created once in
 * the constructor and reused by every call, so their export values carry over between calls.
 */
using System;
using System.Linq;
using System.Data;
using ERPConnect;
using ERPConnect.BW;
using ZalviRo.dordelix.Strings;
using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Sap.Client.Data.Catalog;
using D7Sql=ZalviRo.Sap.Client.Data.D7Sql;
using TableTypeEnum = ZalviRo.Data.Catalog.Generic.TableTypeEnum;

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog {
  using Data = ZalviRo.Data;

  /// <summary>
  /// R3 Cubes + queries parameters and dimension values
  /// </summary>
  internal class TablesBrowser<TIOneTableDefinition> : TablesBrowserBase<TIOneTableDefinition>, ITablesBrowser
  where TIOneTableDefinition : IOneTableDefinitionImplBase, new() {

    /// <summary>
    /// Each value names what getTables lists for the resolved parent. Zero means no case matched,
    /// so nothing is added and an empty list is cached.
    /// </summary>
    private enum modeEnum {
      Zero = 0, ListInfoArea, ListInfoAreaAndCube, ListQueryAndParametersOfCube, ListQueryParameters
      , ListQueryOrCubeParametersVirtualTables, ListQueryOrCubeParametersDimensionHierarchies
    };

    /// <summary>
    /// Asks the provider for the connection on every access. The constructor relies on it before
    /// any other state is set.
    /// </summary>
    R3connection cnx {
      get { return r3ConnectionProvider.GetCnx(); }
    }

    private R3connectionProvider r3ConnectionProvider;

    /// <summary>
    /// Bit flags. The two properties below each test one bit, and the whole value is also handed to
    /// each caching helper.
    /// </summary>
    OptionsEnum options;
    bool showMdxVirtualTable {
      get { return ((options & OptionsEnum.ShowMdxVirtualTable) != 0); }
    }

    bool flatCubeList {
      get { return ((options & OptionsEnum.FlatCubeList) != 0); }
    }

    /// <summary>
    /// Used only in flat mode at level 3, where it tells whether the joined path names an argument.
    /// </summary>
    private ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl argumentHlp = new ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl();

    /// <summary>
    /// Fetched once in the constructor and reused. Values set on Exports stay for the next Execute,
    /// so every caller sets I_CATALOG before running.
    /// </summary>
    private RFCFunction BAPI_MDPROVIDER_GET_CUBES, RSCRMBW_CUBELIST_GET;

    /// <summary>
    /// catalogs - one table per query, chunk information about cube query
    /// data - none
    /// </summary>
    /// <param name="cnxProvider"></param>
    /// <param name="options"></param>
    public TablesBrowser(IR3connectionProvider cnxProvider, OptionsEnum options) : base(false) {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);
      this.options = options;

      BAPI_MDPROVIDER_GET_CUBES = ZalviRo.Sap.ERPconnect.RFCPersist.GetRFCFunction(cnx, "BAPI_MDPROVIDER_GET_CUBES", cnx.IsUnicode);
      RSCRMBW_CUBELIST_GET = ZalviRo.Sap.ERPconnect.RFCPersist.GetRFCFunction(cnx, "RSCRMBW_CUBELIST_GET", cnx.IsUnicode);

      // getTables resolves the parent level through this cache, so it must be assigned before the
      // first GetTables call.
      DefinitionsCache = cnx.GenericCatalogCache;
    }

    public override ITablesList GetTables(string mask) {
      // With FlatCubeList set, cubes are listed at the root and info areas are skipped.
      return flatCubeList ? getFlatTables(mask) : getTables(mask);
    }

    /// <summary>
    /// Adds one definition per row of dt whose first column matches localMask. Rows must have a
    /// COMMENT column. The new path is made of the first level components, each with delimiters,
    /// followed by the quoted name; at level 0 the path is just the quoted name. Every entry
    /// records parentType.
    /// </summary>
    private void addTables(
      ref ITablesListImpl ret, string[] components, int level, DataTable dt, string localMask
      , Enum type, Enum parentType) {

      for (int i = 0; (i < dt.Rows.Count); i++) {
        DataRow dr = dt.Rows[i];
        string name = dr[0].ToString();
        // The match uses the raw name, before the quotes are added.
        if (name.Like(localMask)) {
          name = name.AddDelimiter('"');
          string path;
          if (level >= 1) {
            path = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);
            path = Data.Helper.BuildPath(path, name);
          } else {
            path = name;
          }
          string comment = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(dr["COMMENT"]);
          ret.Add(createNewOneTableDefinition(type, path, comment, parentType));
        }
      }

    }

    /// <summary>
    /// Hierarchical walk: info area, then cube/ODS/join, then query, then parameters, then
    /// dimension, then hierarchy. Each level is found by looking up the parent path's definition
    /// type.
    /// </summary>
    private ITablesList getTables(string mask) {
      ITablesListImpl ret = new ITablesListImpl();

      ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<ITablesList> cacheHelper = new ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<ITablesList>(cnx.CatalogCache, options, mask);

      //interpreting mask
      string localMask;
      string[] components;
      int level;

      mask = Data.Catalog.Generic.Helper.ProcessMask(mask, out localMask, out components, out level);

      var strMatch = string.Empty;
      Enum parentType = TableTypeEnum.Zero;
      IOneTableDefinition definition = null;

      modeEnum mode = modeEnum.Zero;

      string localItem;
      // At level 0 this lists info areas, with components[0] as the filter and empty meaning "*".
      // Otherwise a literal last component stops the loop, so the whole path is the parent. A
      // wildcard or empty last component becomes localMask and level drops by one. The loop only
      // repeats when level has just reached 0. Example: "A.*" gives level 2, so localMask becomes
      // "*", level becomes 1 and the parent is "A". Example: "*" alone drops to level 0 and loops
      // into the info-area branch.
      do {
        if (level == 0) {
          mask = "*";
          localMask = components[0];
          if (localMask == string.Empty) {
            localMask = "*";
          }
          mode = modeEnum.ListInfoArea;
          break;
        }
        localItem = components[level - 1];
        if ((!localItem.Contains('*')) && (!localItem.Contains('?')) && (localItem != string.Empty)) {
          break;
        }
        if (localItem == string.Empty) {
          localItem = "*";
        }
        localMask = localItem;
        level--;
        // Clears the consumed mask item so it no longer appears as a name when the array is used
        // later.
        if (level != 0) {
          components[level] = string.Empty;
        }
      } while (level == 0);

      if (mode != modeEnum.ListInfoArea) {
        string path = string.Empty;
        if (level > 0) {
          path = Data.Helper.BuildPath(components, 0, level - 1, '.');
        }
        try {
          // A missing level is not an error here. definition stays null and mode stays Zero, so an
          // empty list is returned and cached. Any other catalog error is rethrown.
          definition = DefinitionsCache.GetTableDefinition(path, this);
        } catch (ZalviRoDataException e) {
          if (e.Type != ZalviRoDataExceptionEnum.CatalogGenericLevelNotFound) {
            throw e;
          }
        }
      }
      // parentType is stored on every entry built below. strMatch is the parent's own name without
      // quotes and is the filter passed to SAP. Parent types not listed here leave mode at Zero.
      if (definition != null) {
        parentType = definition.Type;
        // Converting through the runtime enum type gives a plain int, so values from both
        // TableTypeEnum types can share one switch.
        switch ((int)Enum.ToObject(definition.Type.GetType(), definition.Type)) {
        case ((int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.InfoArea): {

            mode = modeEnum.ListInfoAreaAndCube;
            strMatch = components[level - 1].RemoveDelimiterIfNeeded('"');
            break;
          }
        case ((int)TableTypeEnum.Cube):
        case ((int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ODS):
        case ((int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Join): {

            mode = modeEnum.ListQueryAndParametersOfCube;
            strMatch = components[level - 1].RemoveDelimiterIfNeeded('"');
            break;
          }

        case ((int)TableTypeEnum.CubeQuery): {

            mode = modeEnum.ListQueryParameters;
            strMatch = components[level - 1].RemoveDelimiterIfNeeded('"');
            break;
          }

        case ((int)TableTypeEnum.Parameters): {

            mode = modeEnum.ListQueryOrCubeParametersVirtualTables;
            strMatch = components[level - 1].RemoveDelimiterIfNeeded('"');
            break;
          }
        case ((int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfQuery):
        case ((int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfCube): {

            mode = modeEnum.ListQueryOrCubeParametersDimensionHierarchies;
            strMatch = components[level - 1].RemoveDelimiterIfNeeded('"');
            break;
          }
        }
      }

      switch (mode) {

      // list of info areas
      case modeEnum.ListInfoArea:
      case modeEnum.ListInfoAreaAndCube: {
          // A cached list is returned before any SAP call and without calling SetData again.
          ITablesList t = cacheHelper.GetCachedData(OptionsEnum.CacheCubeList);
          if (t != null)
            return t;

          // At the root strMatch is still empty. Under an info area, its sub-areas, cubes and ODS
          // objects are all filtered by the same localMask.
          DataTable dt = cnx.InfoAreaBrowser.GetAreas(strMatch);
          addTables(ref ret, components, level, dt, localMask, ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.InfoArea, parentType);
          if (mode == modeEnum.ListInfoAreaAndCube) {
            var table = cnx.CubeBrowser.GetCubes(strMatch);
            addTables(ref ret, components, level, table, localMask, TableTypeEnum.Cube, parentType);

            table = cnx.OdsBrowser.GetODSs(strMatch);
            addTables(ref ret, components, level, table, localMask, ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ODS, parentType);
          }

          break;
        }
      case modeEnum.ListQueryAndParametersOfCube: {
          //caching here
          ITablesList t = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryList);
          if (t != null) {
            return t;
          }

          // I_CATALOG is set to the parent cube name, so the call returns that cube's queries.
          RFCFunction fn = RSCRMBW_CUBELIST_GET;

          fn.Exports["I_CATALOG"].ParamValue = strMatch;
          fn.Execute();
          DataTable tableCubes = fn.Tables["E_T_CUBES"].ToADOTable();


          // Renaming DSCRPTN to COMMENT and moving CUBE_NAM to ordinal 0 shapes the table the way
          // addTables reads it: the name comes from column 0 and the comment from COMMENT.
          DataColumn dsc = tableCubes.Columns["DSCRPTN"];
          dsc.ColumnName = "COMMENT";

          DataColumn cubeColumn = tableCubes.Columns["CUBE_NAM"];
          cubeColumn.SetOrdinal(0);

          for (int i = 0; (i < tableCubes.Rows.Count); i++) {
            DataRow dr = tableCubes.Rows[i];
            string name = dr[cubeColumn].ToString();
            // CUBE_NAM holds "cube/query", and only the part after the last '/' is kept. For
            // example, "C1/Q1" becomes "Q1".
            string[] cubeOfQuery = name.Split('/');
            if (cubeOfQuery.Length > 0) {
              dr[cubeColumn] = cubeOfQuery[cubeOfQuery.Length - 1];
            }
            var comment = dr[dsc].ToString();
            // A non-empty description gets " (BEx query)" with a leading space. An empty one
            // becomes "(BEx query)".
            if (string.Empty != comment) {
              comment += " (BEx query)";
            } else {
              comment += "(BEx query)";
            }
            dr[dsc] = comment;
          }

          addTables(ref ret, components, level, tableCubes, localMask, TableTypeEnum.CubeQuery, parentType);

          // After the queries, adds a parameters table for the cube itself. The full component
          // path is used only in the comment text.
          addParameters(ret, Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, components.Length - 1), components, level, parentType);

          if (showMdxVirtualTable) {
            addMdx(ret, components, level, parentType);
          }

          break;
        }

      case modeEnum.ListQueryParameters: {
          // A last component equal to mdx lists nothing.
          if (components[components.Length - 1] == "mdx") {
            break;
          }

          addParameters(ret, Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, components.Length - 1), components, level, parentType);

          if (showMdxVirtualTable) {
            addMdx(ret, components, level, parentType);
          }

          break;
        }

      //variables subtables for query or query parameters
      case modeEnum.ListQueryOrCubeParametersVirtualTables: {

          // Reads the cube or cube/query name from the definition's type, and for Parameters from
          // the parentType stored in Extra. A '/' in the result marks a query, which selects the
          // query form of the dimension table type.
          var cubeERPConnectPath = Helper.GetCubeERPConnectPath(definition, components, level);

          addParametersVariables(ret, components, level, cubeERPConnectPath);

          Enum tableType;
          if (cubeERPConnectPath.Contains('/')) {
            tableType = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfQuery;
          } else {
            tableType = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfCube;
          }

          addParametersDimensions(ret, components, level, cubeERPConnectPath, tableType);

          break;
        }

      case modeEnum.ListQueryOrCubeParametersDimensionHierarchies: {

          // The parent here is a dimension table, so its type alone tells the helper how far back
          // the cube or query sits in the path.
          var cubeERPConnectPath = Helper.GetCubeERPConnectPath(definition, components, level);

          Enum tableType;
          if (cubeERPConnectPath.Contains('/')) {
            tableType = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionHierarchyOfQuery;
          } else {
            tableType = ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionHierarchyOfCube;
          }

          addDimensionHierarchies(ret, components, level, cubeERPConnectPath, tableType);

          break;
        }
      }
      // Every mode that reaches this point is cached, including Zero with its empty list.
      cacheHelper.SetData(ret);
      return ret;
    }

    /// <summary>
    /// Flat walk. Level 0 lists cubes, 1 lists the queries of a cube, 2 lists a query's parameters
    /// (and mdx) table, and 3 lists the variables under a literal "parameters". Level -1 lists
    /// nothing.
    /// </summary>
    private ITablesList getFlatTables(string mask) {
      ITablesListImpl ret = new ITablesListImpl();

      ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<ITablesList> cacheHelper = new ZalviRo.Sap.Client.Data.Catalog.Caching.Helper<ITablesList>(cnx.CatalogCache, options, mask);

      //interpreting mask
      string localMask;
      string[] components;
      int level;

      mask = Data.Catalog.Generic.Helper.ProcessMask(mask, out localMask, out components, out level);

      switch (level) {
      case 0:
        mask = "*";
        localMask = components[0];
        break;
      case 1: {
          var item = components[0];
          if (item.Contains('*') || item.Contains('?') || (item == string.Empty)) {
            if (item == string.Empty) {
              item = "*";
            }
            localMask = item;
            components[0] = string.Empty;
            level = 0;
          }
          break;
        }
      case 2: {
          var item = components[0];
          var item2 = components[1];
          if (item.Contains('*') || item.Contains('?') || (item == string.Empty) || item2.Contains('*') || item2.Contains('?')) {
            if (item == string.Empty) {
              item = "*";
            }
            if (item2 == string.Empty) {
              item2 = "*";
            }
            localMask = item + '/' + item2;
            components[1] = string.Empty;
            level = 1;
          }
          break;
        }
      case 3: {
          var item = components[0];
          var item2 = components[1];
          var item3 = components[2];

          if ("parameters" != item3) {
            level = -1;
          } else if (item.Contains('*') || item.Contains('?') || (item == string.Empty) || item2.Contains('*') || item2.Contains('?')) {
            level = -1;
          }
          break;
        }
      }
      switch (level) {
      case 0: {
          ITablesList t = cacheHelper.GetCachedData(OptionsEnum.CacheCubeList);
          if (t != null)
            return t;

          RFCFunction fn = BAPI_MDPROVIDER_GET_CUBES;

          fn.Execute();
          RFCTable ttable = fn.Tables["CUBES"];
          for (int i = 0; (i < ttable.RowCount); i++) {
            RFCStructure line = ttable.Rows[i];

            string cube_name = line["CUBE_NAM"].ToString();
            // Drops the first character of CUBE_NAM. The rest is what gets matched and listed.
            cube_name = cube_name.Substring(1);
            if (cube_name.Like(localMask)) {
              cube_name = cube_name.AddDelimiter('"');
              string comment = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(line["DSCRPTN"]);
              ret.Add(Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.Cube, cube_name, comment));
            }
          }
          break;
        }

      case 1: {
          ITablesList t = cacheHelper.GetCachedData(OptionsEnum.CacheCubeQueryList);
          if (t != null) {
            return t;
          }

          RFCFunction fn = RSCRMBW_CUBELIST_GET;

          // A literal cube narrows the call. With a wildcard, I_CATALOG is cleared, because the
          // function object is reused.
          if ((!components[0].Contains('*')) && (!components[0].Contains('?'))) {
            fn.Exports["I_CATALOG"].ParamValue = components[0];
          } else {
            fn.Exports["I_CATALOG"].ParamValue = string.Empty;
          }

          fn.Execute();

          RFCTable queryTable = fn.Tables["E_T_CUBES"];

          for (int i = 0; (i < queryTable.RowCount); i++) {
            RFCStructure line = queryTable.Rows[i];

            string cube_name = line["CUBE_NAM"].ToString();
            // The whole "cube/query" value is matched, then split at '/'. "C1/Q1" becomes the path
            // of the quoted "C1" and "Q1" joined by '.'.
            if (cube_name.Like(localMask)) {
              var entity = cube_name.Split('/');

              cube_name = Data.Helper.BuildPath(entity[0].AddDelimiter('"'), entity[1].AddDelimiter('"'), '.');
              var comment = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(line["DSCRPTN"]);
              ret.Add(Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.CubeQuery, cube_name, comment));
            }
          }

          if (showMdxVirtualTable) {
            // The cube name is passed as it came in the mask, without quotes.
            addMdx(ret, components[0], TableTypeEnum.Cube);
          }

          break;
        }
      case 2: {
          // A query component named mdx lists nothing.
          if (components[1] == "mdx") {
            break;
          }

          var entity = components[0];
          var query = components[1];

          var basePath = Data.Helper.BuildPath(entity.AddDelimiter('"'), query.AddDelimiter('"'), '.');

          addParameters(ret, basePath);

          if (showMdxVirtualTable) {
            addMdx(ret, basePath, TableTypeEnum.CubeQuery);
          }
          break;
        }
      case 3: {
          // Components such as ["C1","Q1","parameters"] give "C1/Q1". Whether or not the argument
          // helper shortens the path, the helper keeps the first two items.
          var cubeERPConnectPath = getCubeERPConnectPath(components);

          var entity = components[0];
          var query = components[1];

          entity = entity.AddDelimiter('"');
          query = query.AddDelimiter('"');

          var basePath = Data.Helper.BuildPath(entity, query, '.');

          addParametersVariables(ret, basePath, cubeERPConnectPath);
          break;
        }
      }

      cacheHelper.SetData(ret);
      return ret;
    }

    /// <summary>
    /// Stores parentType in Extra["parentType"]. For Parameters and Mdx entries,
    /// Helper.GetCubeERPConnectPath reads it back to choose between a cube path and a query path.
    /// </summary>
    private IOneTableDefinition createNewOneTableDefinition(Enum type, string path, string comment, Enum parentType) {

      var oneTableDefinition = Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(type, path, comment);

      oneTableDefinition.Extra["parentType"] = parentType;

      return oneTableDefinition;
    }

    /// <summary>
    /// Flat form: the entry is basePath plus the quoted "parameters", and its parent type is always
    /// CubeQuery.
    /// </summary>
    private void addParameters(ITablesListImpl lst, string basePath) {
      string path = Data.Helper.BuildPath(basePath, "parameters".AddDelimiter('"'), '.');

      lst.Add(createNewOneTableDefinition(TableTypeEnum.Parameters, path, "Parameters for cube query " + basePath, TableTypeEnum.CubeQuery));
    }

    private void addMdx(ITablesListImpl lst, string basePath, Enum parentType) {
      string path = Data.Helper.BuildPath(basePath, "mdx".AddDelimiter('"'), '.');
      lst.Add(createNewOneTableDefinition(ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Mdx, path, "Generated MDX for " + basePath, parentType));
    }

    /// <summary>
    /// Hierarchical form: the path comes from the first level components, and basePath only feeds
    /// the comment.
    /// </summary>
    private void addParameters(ITablesListImpl lst, string basePath, string[] components, int level, Enum parentType) {
      string path = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);
      path = Data.Helper.BuildPath(path, "parameters".AddDelimiter('"'));

      lst.Add(createNewOneTableDefinition(TableTypeEnum.Parameters, path, "Parameters for cube " + basePath, parentType));
    }

    /// <summary>
    /// The path is the first level components with delimiters, plus the quoted "mdx". Both the path
    /// and the comment use that same base.
    /// </summary>
    private void addMdx(ITablesListImpl lst, string[] components, int level, Enum parentType) {
      var basePath = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);
      var cubeErpConnectPath = basePath;
      string path = Data.Helper.BuildPath(basePath, "mdx".AddDelimiter('"'));
      lst.Add(createNewOneTableDefinition(ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Mdx, path, "Generated MDX for" + cubeErpConnectPath, parentType));
    }

    /// <summary>
    /// Adds one ParameterVirtualTable per BW variable of the cube or query, under
    /// cubePath."parameters". It uses the base factory, so no parentType is stored in Extra.
    /// </summary>
    private void addParametersVariables(ITablesListImpl lst, string cubePath, string cubeERPConnectPath) {
      string path = Data.Helper.BuildPath(cubePath, "parameters".AddDelimiter('"'), '.');

      BWVariableCollection variables = cnx.SapCubeDefinitionCache.GetCube(cubeERPConnectPath).Variables;
      foreach (BWVariable oneVariable in variables) {
        var path2 = Data.Helper.BuildPath(path, oneVariable.Name.AddDelimiter('"'), '.');
        lst.Add(base.createNewOneTableDefinition(TableTypeEnum.ParameterVirtualTable, path2, "Parameter values for dimension " + oneVariable.ReferenceDimensionName + " for cube query" + cubePath));
      }
    }

    /// <summary>
    /// cubePath leaves out the last component, which is the parameters level. Entries are placed
    /// under cubePath2, which includes it.
    /// </summary>
    private void addParametersVariables(ITablesListImpl lst, string[] components, int level, string cubeERPConnectPath) {
      var cubePath = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 2);
      var cubePath2 = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);

      BWVariableCollection variables = cnx.SapCubeDefinitionCache.GetCube(cubeERPConnectPath).Variables;

      foreach (BWVariable oneVariable in variables) {
        lst.Add(Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(TableTypeEnum.ParameterVirtualTable, Data.Helper.BuildPath(cubePath2, oneVariable.Name.AddDelimiter('"'), '.'), "Variable Values for dimension " + oneVariable.ReferenceDimensionName + " for cube query " + cubePath));
      }
    }

    /// <summary>
    /// Adds one entry per dimension. The comment counts one fewer than Hierarchies.Count: 2 gives "
    /// (1 hierarchy)", 4 gives " (3 hierarchies)", and 0 or 1 adds nothing.
    /// </summary>
    private void addParametersDimensions(ITablesListImpl lst, string[] components, int level, string cubeERPConnectPath, Enum tableType) {
      var cubePath = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 2);
      var cubePath2 = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);

      DimensionCollection dimensions = cnx.SapCubeDefinitionCache.GetCube(cubeERPConnectPath).Dimensions;

      foreach (global::ERPConnect.BW.Dimension oneDimension in dimensions) {
        string comment = "Values for dimension [" + oneDimension.Name + "] for cube query " + cubePath;
        int hCount = oneDimension.Hierarchies.Count;
        if (hCount > 1) {
          if (hCount == 2) {
            comment += " (1 hierarchy)";
          } else {
            comment = comment + " (" + (hCount - 1).ToString() + " hierarchies)";
          }
        }
        lst.Add(Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(tableType, Data.Helper.BuildPath(cubePath2, oneDimension.Name.AddDelimiter('"'), '.'), comment));
      }
    }

    private void addDimensionHierarchies(ITablesListImpl lst, string[] components, int level, string cubeERPConnectPath, Enum tableType) {
      var cubePath = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 2);
      var cubePath2 = Data.Helper.BuildPath(components.AddDelimitersOnPath(), 0, level - 1);

      // The last component, as written, is the key used to find the dimension.
      string dimensionName = components[level - 1];

      var dimension = cnx.SapCubeDefinitionCache.GetCube(cubeERPConnectPath).Dimensions[dimensionName];

      foreach (Hierarchy oneHier in dimension.Hierarchies) {
        // A hierarchy whose name equals the dimension's name is not listed.
        if (oneHier.Name != dimension.Name) {
          lst.Add(Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(tableType, Data.Helper.BuildPath(cubePath2, oneHier.Name.AddDelimiter('"'), '.'), oneHier.Caption));
        }
      }
    }

    private string getCubeERPConnectPath(string[] components) {
      // Gives access to the shared argument helper for the component-based conversion.
      return Cubes.Catalog.Helper.GetCubeERPConnectPath(components, argumentHlp);
    }
  }
}
