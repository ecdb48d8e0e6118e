/*
 * Maps "$" plus a cube name to that cube's long text in one language, read from table RSDCUBET
 * when autoLoad is set. The static GetDescription chains a preferred map, an English map and
 * finally the key itself, and the browsers use its result to label their rows.
 */
namespace ZalviRo.Sap.Client.Data.InfoAreas
{
  using System;
  using System.Collections.Generic;
  using System.Data;
  using ERPConnect;
  using ERPConnect.Utils;

  using dordelix.Misc;

  public class CubeDescriptions : Dictionary<string, string>
  {
    // delclaration
    R3connectionProvider r3ConnectionProvider;
    /// <summary>
    /// Null means the session's logon language; any other value is put into the criteria as a
    /// literal language key.
    /// </summary>
    string language;


    // Initialisation
    private R3connection cnx { get { return r3ConnectionProvider.GetCnx(); } }

    // accessors

    // constructors

    // methods
    private void load()
    {
      updateCubeComments(this.language);
    }

    public CubeDescriptions(IR3connectionProvider cnxProvider, string language, bool autoLoad) : base()
    {
      r3ConnectionProvider = new R3connectionProvider(cnxProvider);

      this.language = language;

      // Without autoLoad the map stays empty, so every lookup returns an empty string.
      if (autoLoad) load();
    } // CubeDescriptions

    public CubeDescriptions(IR3connectionProvider cnxProvider) : this(cnxProvider, null, true) { }

    public string GetDescription(string cubeName)
    {
      string result;
      if (!this.TryGetValue(cubeName, out result)) result = string.Empty;
      return result;
    }

    /// <summary>
    /// Lookup order is preferred text, then English text, then cubeName unchanged. An entry whose
    /// text is empty counts as missing and falls through. cubeDescriptions may be null, but
    /// cubeDescriptionsEnglish must not be.
    /// </summary>
    public static string GetDescription(string cubeName, CubeDescriptions cubeDescriptions, CubeDescriptions cubeDescriptionsEnglish)
    {
      string retVal;
      if (null != cubeDescriptions)
      {
        retVal = cubeDescriptions.GetDescription(cubeName);
      }
      else
      {
        retVal = string.Empty;
      }
      if (string.Empty == retVal) retVal = cubeDescriptionsEnglish.GetDescription(cubeName);
      if (string.Empty == retVal) retVal = cubeName;
      return retVal;
    }

    /// <summary>
    /// The stored text is the long text, turned into an empty string when absent.
    /// </summary>
    private string txtshOrtxtlg(string sh, string lg)
    {
      lg = Converter.DefaultIfNull(lg, string.Empty).ToString();
      return lg;
    }

    /// <summary>
    /// key is $infoCube
    /// </summary>
    /// <param name="language"></param>
    private void updateCubeComments(string language)
    {
      // Clearing first makes a reload replace every entry instead of merging with the old ones.
      this.Clear();

      ERPConnect.Utils.ReadTable _readTable = new ERPConnect.Utils.ReadTable(cnx);
      _readTable.AddField("INFOCUBE");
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
        // Single quotes in the language are doubled so the value stays inside the quoted literal.
        _readTable.AddCriteria("AND LANGU = '" + this.language.Replace("'", "''") + "'");
      }
      _readTable.TableName = "RSDCUBET";
      _readTable.Run();

      foreach (DataRow dr in _readTable.Result.Rows)
      {
        // If the result holds several rows for the same cube, the last one wins.
        this["$" + dr["INFOCUBE"].ToString()] = txtshOrtxtlg(dr["TXTSH"].ToString(), dr["TXTLG"].ToString());
      }
    } // updateCubeComments
  }
}
