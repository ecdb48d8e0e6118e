/*
 * Lists the cubes of one info area from table RSDCUBE as a two-column DataTable of cube name and
 * description, ordered by name. The constructors load an English description map and, depending on
 * the language argument, a preferred-language one. GetCubes reads the cube names, drops duplicate
 * rows, fills a COMMENT column through the static CubeDescriptions.GetDescription, and then copies
 * the rows into a new table in name order.
 */
namespace ZalviRo.Sap.Client.Data.InfoAreas
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Linq;

  using dordelix.Misc;

  using ZalviRo.Sap.Client.Data.Tables;

  using ERPConnect;
  using ERPConnect.Utils;

  public class CubeBrowser
  {
    // constants
    public const string INFOCUBEColumnString = "INFOCUBE";
    public const string COMMENTColumnString = "COMMENT";

    // delclaration
    R3connectionProvider r3ConnectionProvider;
    private CubeDescriptions cubeDescriptionsEnglish;
    private CubeDescriptions cubeDescriptions;

    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    public CubeDescriptions CubeDescriptionsEnglish { get { return cubeDescriptionsEnglish; } }

    public CubeDescriptions CubeDescriptions { get { return cubeDescriptions; } }

    // constructors

    public CubeBrowser(IR3connectionProvider cnxProvider)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);
      // The English map is built in both constructors, so the static lookup always has it as a
      // fallback.
      cubeDescriptionsEnglish = new CubeDescriptions(cnxProvider, "E", true);
      // With no language given, the preferred map is read in the session's logon language.
      cubeDescriptions = new CubeDescriptions(cnxProvider);
    } // CubeBrowser

    public CubeBrowser(IR3connectionProvider cnxProvider, string preferredLanguage)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      cubeDescriptionsEnglish = new CubeDescriptions(cnxProvider, "E", true);

      preferredLanguage = Converter.EmptyStringIfNull(preferredLanguage).Trim();
      // An empty or "E" language leaves cubeDescriptions null, so descriptions then come from the
      // English map alone.
      switch (preferredLanguage)
      {
        case null:
          cubeDescriptions = new CubeDescriptions(cnxProvider, null, true);
          break;
        case "":
        case "E":
          break;
        default:
          cubeDescriptions = new CubeDescriptions(cnxProvider, preferredLanguage, true);
          break;
      } // switch (preferredLanguage)

    } // CubeBrowser

    // methods
    public DataTable GetCubes(string infoArea)
    {
      /* GET TABLE */
      DataTable dt = Helpers.ReadTable(
        cnx,
        "RSDCUBE",
        new string[] { INFOCUBEColumnString },
        new string[] { "OBJVERS = 'A'",
                       " AND CUBETYPE IN ('B', 'V', 'M')",
                       " AND INFOAREA = '" + (infoArea ?? string.Empty).Replace("'", "''") + "'" }
      );

      DataTable result = dt.Clone();

      /* DEDUPLICATE*/
      var distinctValues =
        from data
          in dt.Rows.OfType<System.Data.DataRow>()
        select data;
      foreach (var record in distinctValues.Distinct(DataRowComparer.Default))
      {
        result.ImportRow(record);
      }

      /* Add comment col et FILL */
      DataColumn commentCol = result.Columns.Add(COMMENTColumnString, typeof(string));
      // Moves COMMENT to the second position, right after INFOCUBE.
      commentCol.SetOrdinal(1);

      foreach (DataRow dr in result.Rows)
      {
        // Keys carry a "$" prefix to match CubeDescriptions. When neither map has text, the lookup
        // returns the key itself, so cube ZSALES gets "$ZSALES (cube)".
        string comment = CubeDescriptions.GetDescription("$" + dr[INFOCUBEColumnString].ToString(), cubeDescriptions, cubeDescriptionsEnglish);

        if(string.Empty != comment){
          comment += " (cube)";
        }else{
          comment += "(cube)";
        }

        dr[commentCol] = comment;
      }

      /* SORT*/
      DataRow[] sortedData = result.Select(null, INFOCUBEColumnString);
      DataTable result2 = result.Clone();
      foreach (DataRow dr in sortedData)
      {
        result2.ImportRow(dr);
        result.Rows.Remove(dr);
      }

      return result2;
    } // GetCubes
  }
}
