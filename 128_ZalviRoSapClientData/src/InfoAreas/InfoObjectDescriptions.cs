/*
 * Maps "$" plus an info object name to its long text in one language, read from table RSDIOBJT
 * when autoLoad is set. The static GetDescription tries a preferred map, then an English map, and
 * finally returns the name itself. InfoObjectBrowser uses it to label characteristic rows.
 */
namespace ZalviRo.Sap.Client.Data.InfoAreas
{
  using System;
  using System.Collections.Generic;
  using System.Data;

  using ERPConnect;
  using ERPConnect.Utils;

  using dordelix.Misc;

  public class InfoObjectDescriptions : Dictionary<string, string>
  {
    // delclaration
    R3connectionProvider r3ConnectionProvider;
    /// <summary>
    /// Null selects the logon language; otherwise the value is used as a literal language key.
    /// </summary>
    string language;


    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    // constructors
    // methods
    private void load()
    {
      updateObjectsComments(this.language);
    }

    public InfoObjectDescriptions(IR3connectionProvider cnxProvider, string language, bool autoLoad) : base()
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      this.language = language;

      // Without autoLoad no table is read and lookups return empty strings.
      if (autoLoad) load();
    } // InfoObjectDescriptions

    public InfoObjectDescriptions(IR3connectionProvider cnxProvider) : this(cnxProvider, null, true) { }

    public string GetDescription(string odsName)
    {
      string result;
      if (!this.TryGetValue(odsName, out result)) result = string.Empty;
      return result;
    }

    /// <summary>
    /// Lookup order is the preferred map (skipped when null), then the English map, then odsName
    /// itself. Empty texts count as missing. odsDescriptionsEnglish must be non-null.
    /// </summary>
    public static string GetDescription(string odsName, InfoObjectDescriptions odsDescriptions, InfoObjectDescriptions odsDescriptionsEnglish)
    {
      string retVal;
      if (null != odsDescriptions)
      {
        retVal = odsDescriptions.GetDescription(odsName);
      }
      else
      {
        retVal = string.Empty;
      }
      if (string.Empty == retVal) retVal = odsDescriptionsEnglish.GetDescription(odsName);
      if (string.Empty == retVal) retVal = odsName;
      return retVal;
    }

    /// <summary>
    /// Keeps the long text as the description, empty when absent.
    /// </summary>
    private string txtshOrtxtlg(string sh, string lg)
    {
      lg = Converter.DefaultIfNull(lg, string.Empty).ToString();
      return lg;
    }

    /// <summary>
    /// key is $infoObject
    /// </summary>
    /// <param name="language"></param>
    private void updateObjectsComments(string language)
    {
      // Clearing makes repeated loads replace rather than add entries.
      this.Clear();

      ERPConnect.Utils.ReadTable _readTable = new ERPConnect.Utils.ReadTable(cnx);
      _readTable.AddField("IOBJNM");
      _readTable.AddField("OBJVERS");
      _readTable.AddField("TXTSH");
      _readTable.AddField("TXTLG");
      _readTable.AddCriteria("OBJVERS IN ('A')");
      if (null == this.language)
      {
        _readTable.AddCriteria("AND LANGU = sy-langu");
      }
      else
      {
        // Single quotes are doubled so the language stays inside the quoted literal.
        _readTable.AddCriteria("AND LANGU = '" + this.language.Replace("'", "''") + "'");
      }
      _readTable.TableName = "RSDIOBJT";
      _readTable.Run();

      foreach (DataRow dr in _readTable.Result.Rows)
      {
        // Keys are "$" plus IOBJNM; the last row for a name wins.
        this["$" + dr["IOBJNM"].ToString()] = txtshOrtxtlg(dr["TXTSH"].ToString(), dr["TXTLG"].ToString());
      }
    } // updateObjectsComments
  }
}
