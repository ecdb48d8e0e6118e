using System;
using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.D7Sql.Arguments;

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog {
  using Data = ZalviRo.Data;

  /// <summary>
  /// Static helpers that turn a dotted catalog path into the slash-separated cube path the
  /// ERPConnect cube cache takes, e.g. cube/query.
  /// </summary>
  public static class Helper {

    ///<summary>
    /// for sql to erpconnect conversion - this will end up as a cube path for erpconnect
    /// we remove variables info and dimension hierarchy info in the path
    ///</summary>
    public static string GetCubeERPConnectPath(string[] components, IArgumentsHelper argumentHlp) {
      int lbound;
      int ubound;
      // lastPath counts components; the dotted path is built from all of them so the argument
      // check below sees the whole name.
      int lastPath = components.Length;
      var path = Data.Helper.BuildPath(components, 0, lastPath - 1, '.');

      //if this is a cube path here, then the last path item is a cube - we want to have this item in path as it is (without the remaining dot at the end)
      if (argumentHlp.IsArgument(path + ".")) {
        lastPath--;
      }

      // Only one to three levels are accepted: one keeps the cube alone, two or three keep the
      // cube and the query, so anything after the query is dropped.
      switch (lastPath) {
      case 1: //only cube name - we take it
        lbound = 0;
        ubound = 0;
        break;

      case 2: //cube and query(ev. variables, dimensions etc.) - we take both
      case 3: //cube, query and dimension name( ev. variables, hierarchies etc.) - we take all 
        lbound = 0;
        ubound = 1;
        break;

      default:
        throw new ArgumentException(" unexpected path level");
      }

      // Example: lbound 0 and ubound 1 give l = 2, so "CUBE"."QUERY"."parameters" becomes
      // CUBE/QUERY.
      var l = ubound - lbound + 1;
      var components2 = new string[l];
      for (var i = 0; i < l; i++) {
        // Quotes are stripped here because the joined result is used as a plain ERPConnect name,
        // not as SQL.
        components2[i] = components[lbound + i].RemoveDelimiterIfNeeded('"');
      }

      return components2.BuildPath(0, l - 1, '/');
    }

    /// <summary>
    /// Resolves the table definition from the dotted path and derives the cube path from its type
    /// instead of from how many components there are.
    /// </summary>
    public static string GetCubeERPConnectPath(string[] components, TablesBrowserBase<IOneTableDefinitionImplBase> tableBrowser) {
      IOneTableDefinition oneTableDefinition = null;
      var count = components.Length;
      var path = string.Empty;
      // With no components the lookup uses an empty path.
      if (count > 0) {
        path = components.BuildPath(0, count - 1, '.');
      }
      try {
        oneTableDefinition = tableBrowser.DefinitionsCache.GetTableDefinition(path, tableBrowser);
      } catch (ZalviRoDataException e) {
        throw e;
      }
      return GetCubeERPConnectPath(oneTableDefinition);
    }

    /// <summary>
    /// Quote delimiters are removed before indexing, so the components returned are raw names.
    /// </summary>
    public static string GetCubeERPConnectPath(IOneTableDefinition oneTableDefinition) {
      var components = oneTableDefinition.Path.SplitPath();
      components = components.RemoveDelimiterIfNeeded();
      var level = components.Length;
      return GetCubeERPConnectPath(oneTableDefinition, components, level);
    }

    /// <summary>
    /// Each table type sits at a fixed depth under its cube or query. The path is taken by counting
    /// back from the end: one component for a cube, two joined with '/' for a query.
    /// </summary>
    public static string GetCubeERPConnectPath(IOneTableDefinition oneTableDefinition, string[] components, int level) {
      string retPath = null;
      // Type is an Enum of more than one enum type, so it is compared as an int. Both
      // TableTypeEnum families must keep values that do not collide.
      int tableType = (int)Enum.ToObject(oneTableDefinition.Type.GetType(), oneTableDefinition.Type);
      switch (tableType) {

      case (int)TableTypeEnum.Cube:
      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ODS:
      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Join:

        // A cube, ODS or join is the last component of its own path.
        retPath = components[components.Length-1];

        break;

      case (int)TableTypeEnum.CubeQuery:

        // Example: IA.CUBE.QUERY gives CUBE/QUERY.
        retPath = Data.Helper.BuildPath(components, components.Length - 2, components.Length - 1, '/');

        break;

      //mdx or variables virtual tables

      case (int)TableTypeEnum.Parameters:
      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Mdx:

        // The parameters and mdx tables are one level below their parent, so where the cube or
        // query sits depends on the parentType stored when the entry was created. When that key is
        // absent, retPath stays null and the call throws.
        object parentType = TableTypeEnum.Zero;
        if (oneTableDefinition.Extra.TryGetValue("parentType", out parentType)) {
          switch ((int)parentType) {

          case (int)TableTypeEnum.Cube:
          case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ODS:
          case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.Join:

            retPath = components[components.Length - 2];

            break;

          case (int)TableTypeEnum.CubeQuery:

            retPath = Data.Helper.BuildPath(components, components.Length - 3, components.Length - 2, '/');

            break;

          }
        }
        break;

      case (int)TableTypeEnum.ParameterVirtualTable:

        // A variable table sits under query.parameters, so the query pair ends three components
        // from the end.
        retPath = Data.Helper.BuildPath(components, components.Length - 4, components.Length - 3, '/');

        break;

      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfCube:

        retPath = components[components.Length - 3];

        break;

      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionOfQuery:

        retPath = Data.Helper.BuildPath(components, components.Length - 4, components.Length - 3, '/');

        break;

      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionHierarchyOfCube:

        // The hierarchy depth is cube.parameters.dimension.hierarchy, so the cube is fourth from
        // the end.
        retPath = components[components.Length - 4];

        break;

      case (int)ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.ParameterVirtualTableDimensionHierarchyOfQuery:

        retPath = Data.Helper.BuildPath(components, components.Length - 5, components.Length - 4, '/');

        break;
      }
      // Any type not handled above, or a parameters or mdx table with an unknown parentType, ends
      // here as an error.
      if (retPath==null) {
        throw new ArgumentException(" unexpected path level");
      }
      return retPath;
    }

  }
}
