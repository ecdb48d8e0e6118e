/*
 * Lists the child info areas of one parent from table RSDAREA as a two-column DataTable of area
 * name and description, ordered by name. The constructors load an English description map and,
 * depending on the language argument, a preferred-language one. GetAreas reads the names, drops
 * duplicate rows, and fills a COMMENT column from the preferred map, then from the English one. It
 * then copies the rows into a new table in name order.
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

  public class InfoAreaBrowser
  {
    // constants
    public const string INFOAREAColumnString = "INFOAREA";
    public const string COMMENTColumnString = "COMMENT";

    // delclaration
    R3connectionProvider r3ConnectionProvider;
    private InfoAreaDescriptions infoAreaDescriptionsEnglish;
    private InfoAreaDescriptions infoAreaDescriptions;

    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    public InfoAreaDescriptions InfoAreaDescriptionsEnglish { get { return infoAreaDescriptionsEnglish; } }

    public InfoAreaDescriptions InfoAreaDescriptions { get { return infoAreaDescriptions; } }

    // constructors

    public InfoAreaBrowser(IR3connectionProvider cnxProvider)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      // Both constructors build the English map, which GetAreas uses without a null check.
      infoAreaDescriptionsEnglish = new InfoAreaDescriptions(cnxProvider, "E", true);
      // With no language given, the preferred map is read in the session's logon language.
      infoAreaDescriptions = new InfoAreaDescriptions(cnxProvider);
    } // constructor

    public InfoAreaBrowser(IR3connectionProvider cnxProvider, string preferredLanguage)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      infoAreaDescriptionsEnglish = new InfoAreaDescriptions(cnxProvider, "E", true);

      preferredLanguage = Converter.EmptyStringIfNull(preferredLanguage).Trim();
      // An empty or "E" language leaves infoAreaDescriptions null, so only the English texts are
      // used.
      switch (preferredLanguage)
      {
        case null:
          infoAreaDescriptions = new InfoAreaDescriptions(cnxProvider, null, true);
          break;
        case "":
        case "E":
          break;
        default:
          infoAreaDescriptions = new InfoAreaDescriptions(cnxProvider, preferredLanguage, true);
          break;
      } // switch (preferredLanguage)
    } // constructor

    // methods
    public DataTable GetAreas(string parent)
    {
      /* GET TABLE */
      DataTable dt = Helpers.ReadTable(
        cnx,
        "RSDAREA",
        new string[] { INFOAREAColumnString },
        new string[] { "OBJVERS IN ('A', 'D')",
                       " AND INFOAREA_P = '" + (parent ?? string.Empty).Replace("'", "''") + "'" }
      );

      // Clone copies only the schema; the deduplicated rows are imported below.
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
      // Moves COMMENT directly after INFOAREA.
      commentCol.SetOrdinal(1);

      foreach (DataRow dr in result.Rows)
      {
        // Info area keys carry no "$" prefix, which matches how InfoAreaDescriptions stores them.
        string infoArea = dr[INFOAREAColumnString].ToString();

        /* GET DESCRIPTION */
        string comment;
        // A null preferred map, or a missing or empty entry in it, falls through to the English
        // lookup.
        if (null != infoAreaDescriptions)
        {
          comment = infoAreaDescriptions.GetDescription(infoArea);
        }
        else
        {
          comment = string.Empty;
        }
        if (string.Empty == comment) comment = infoAreaDescriptionsEnglish.GetDescription(infoArea);

        // Unlike the cube and info object lookups, there is no fallback to the name. An area with
        // no text in either language therefore gets just "(infoarea)", while one with text "Sales"
        // gets "Sales (infoarea)".
        if (string.Empty != comment)
        {
          comment += " (infoarea)";
        }
        else
        {
          comment += "(infoarea)";
        }
        dr[commentCol] = comment;
      }

      /* SORT*/
      DataRow[] sortedData = result.Select(null, INFOAREAColumnString);
      DataTable result2 = result.Clone();
      foreach (DataRow dr in sortedData)
      {
        result2.ImportRow(dr);
        result.Rows.Remove(dr);
      }

      return result2;
    } // GetAreas
  }
}
