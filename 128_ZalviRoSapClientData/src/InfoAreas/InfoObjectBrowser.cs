/*
 * Lists the characteristics of one info area from table RSDVCHA as a two-column DataTable of CHANM
 * and description, ordered by CHANM. The constructors load an English InfoObjectDescriptions map
 * and, depending on the language argument, a preferred-language one. GetInfoObjects reads the
 * names, drops duplicate rows, fills COMMENT through the static
 * InfoObjectDescriptions.GetDescription, and then copies the rows into a new table in name order.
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

  public class InfoObjectBrowser
  {
    // constants
    public const string CHANMColumnString = "CHANM";
    public const string COMMENTColumnString = "COMMENT";

    // delclaration
    R3connectionProvider r3ConnectionProvider;
    private InfoObjectDescriptions infoObjectDescriptionsEnglish;
    private InfoObjectDescriptions infoObjectDescriptions;

    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    public InfoObjectDescriptions InfoObjectDescriptionsEnglish { get { return infoObjectDescriptionsEnglish; } }

    public InfoObjectDescriptions InfoObjectDescriptions { get { return infoObjectDescriptions; } }

    // constructors

    public InfoObjectBrowser(IR3connectionProvider cnxProvider)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      // The English map always exists, because the static lookup dereferences it without a check.
      infoObjectDescriptionsEnglish = new InfoObjectDescriptions(cnxProvider, "E", true);
      // With no language given, the preferred map uses the session's logon language.
      infoObjectDescriptions = new InfoObjectDescriptions(cnxProvider);
    } // InfoObjectBrowser

    public InfoObjectBrowser(IR3connectionProvider cnxProvider, string preferredLanguage)
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      infoObjectDescriptionsEnglish = new InfoObjectDescriptions(cnxProvider, "E", true);

      preferredLanguage = Converter.EmptyStringIfNull(preferredLanguage).Trim();
      // An empty or "E" language leaves infoObjectDescriptions null, so lookups use the English
      // texts only.
      switch (preferredLanguage)
      {
        case null:
          infoObjectDescriptions = new InfoObjectDescriptions(cnxProvider, null, true);
          break;
        case "":
        case "E":
          break;
        default:
          infoObjectDescriptions = new InfoObjectDescriptions(cnxProvider, preferredLanguage, true);
          break;
      } // switch (preferredLanguage)

    } // InfoObjectBrowser

    // methods

    public DataTable GetInfoObjects(string infoArea)
    {
      /* GET TABLE */
      DataTable dt = Helpers.ReadTable(
        cnx,
        "RSDVCHA",
        new string[] { CHANMColumnString },
        new string[] { "OBJVERS = 'A'",
                         " AND INFOAREA = '" + (infoArea ?? string.Empty).Replace("'", "''") + "'" }
      );
      // Clone gives the same schema with no rows; distinct rows are imported below.
      DataTable result = dt.Clone();

      /* DEDUPLICATE*/
      var distinctValues =
        from data
          in dt.Rows.OfType<System.Data.DataRow>()
        select data;
      // DataRowComparer compares rows by column values, so repeated CHANM values collapse to one
      // row.
      foreach (var record in distinctValues.Distinct(DataRowComparer.Default))
      {
        result.ImportRow(record);
      }

      /* Add comment col */
      DataColumn commentCol = result.Columns.Add(COMMENTColumnString, typeof(string));
      // Puts COMMENT directly after CHANM.
      commentCol.SetOrdinal(1);

      foreach (DataRow dr in result.Rows)
      {
        // The "$" prefix matches the keys built from IOBJNM in InfoObjectDescriptions. An unknown
        // name falls back to the key, so 0CUSTOMER with no text yields "$0CUSTOMER (Dimension)".
        string comment = InfoObjectDescriptions.GetDescription("$" + dr[CHANMColumnString].ToString(), infoObjectDescriptions, infoObjectDescriptionsEnglish);

        if(string.Empty != comment){
          comment += " (Dimension)";
        }else{
          comment += "(Dimension)";
        }

        dr[commentCol] = comment;
        dr[commentCol] = comment;
      }

      /* SORT*/
      DataRow[] sortedData = result.Select(null, CHANMColumnString);
      DataTable result2 = result.Clone();
      foreach (DataRow dr in sortedData)
      {
        result2.ImportRow(dr);
        result.Rows.Remove(dr);
      }

      return result2;
    } // GetInfoObjects
  }
}
