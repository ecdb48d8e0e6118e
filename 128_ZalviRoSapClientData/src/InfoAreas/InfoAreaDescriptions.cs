/*
 * Maps an info area name to its long text in one language, read from table RSDAREAT when autoLoad
 * is set. Unlike the cube and info object maps, keys are the plain area names with no "$" prefix.
 * GetDescription returns an empty string for unknown names.
 */
namespace ZalviRo.Sap.Client.Data.InfoAreas
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using ERPConnect;
  using ERPConnect.Utils;

  using dordelix.Misc;

  public class InfoAreaDescriptions : Dictionary<string, string>
  {
    // delclaration
    R3connectionProvider r3ConnectionProvider;
    /// <summary>
    /// Null means the logon language; any other value is quoted into the criteria.
    /// </summary>
    string language;


    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    // constructors
    // methods
    private void load()
    {
      updateInfoAreaComments(this.language);
    }

    public InfoAreaDescriptions(IR3connectionProvider cnxProvider, string language, bool autoLoad) : base()
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      this.language = language;

      // Without autoLoad the map stays empty until nothing fills it, so lookups return empty
      // strings.
      if (autoLoad) load();
    } // InfoAreaDescriptions

    public InfoAreaDescriptions(IR3connectionProvider cnxProvider) : this(cnxProvider, null, true) { }

    public string GetDescription(string infoArea)
    {
      string result;
      if (!this.TryGetValue(infoArea, out result)) result = string.Empty;
      return result;
    }

    private string txtshOrtxtlg(string sh, string lg)
    {
      lg = Converter.DefaultIfNull(lg, string.Empty).ToString();
      return lg;
    }

    private void updateInfoAreaComments(string language)
    {
      // Clearing makes a reload replace the previous entries.
      this.Clear();

      ERPConnect.Utils.ReadTable _readTable = new ERPConnect.Utils.ReadTable(cnx);
      _readTable.AddField("INFOAREA");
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
        // Single quotes are doubled to keep the language inside its literal.
        _readTable.AddCriteria("AND LANGU = '" + this.language.Replace("'", "''") + "'");
      }
      _readTable.TableName = "RSDAREAT";
      _readTable.Run();

      foreach (DataRow dr in _readTable.Result.Rows)
      {
        // A later row for the same area overwrites an earlier one.
        this[dr["INFOAREA"].ToString()] = txtshOrtxtlg(dr["TXTSH"].ToString(), dr["TXTLG"].ToString());
      }
    } // updateInfoAreaComments
  }
}
