/*
 * Gives the web layer license-user administration: it lists the users holding access licenses as a
 * DataSet, and removes a user's locks and license. Errors in both operations are written to the
 * request trace instead of being thrown.
 */
using System;
using System.Data;
using System.Linq;
using DVBLL;
using System.Web;

namespace DVWEB
{
  /// <summary>
  /// Class containing methods allowing users management
  /// </summary>
  public static class DWUsers
  {
    /// <summary>
    /// Get all users      
    /// </summary>
    /// <returns>a dataset containging all the users</returns>
    public static DataSet GetAllUsers()
    {
      DataSet ds = new DataSet();
      try
      {
        // Users are sorted by name. Any license type other than CAL is shown as Concurrent, and
        // any product other than WebPortal is shown as Connect.
        var users = DVLicense.GetSecureUserAccessLicenseList().OrderBy(psu => psu.User).ToList();
        DataTable table = new DataTable();
        table.Columns.Add("License");
        table.Columns.Add("Product");
        table.Columns.Add("Name");
        table.Columns.Add("IP");
        table.Columns.Add("Lifetime");
        foreach (PendingSecureUser item in users)
        {
          DataRow row = table.NewRow();
          row[0] = item.Type == DVLicense.ual_lictype.UAL_LICCAL ? "CAL" : "Concurrent";
          row[1] = item.Prod == DVLicense.ual_prod.UAL_PRODWEBPORTAL ? "WebPortal" : "Connect";
          row[2] = item.User;
          row[3] = item.IP == "unknown" ? Resources.Resources.UnknownIP : item.IP;
          row[4] = item.Lifetime;
          table.Rows.Add(row);
        }
        ds.Tables.Add(table);
      }
      catch (Exception ex)
      {
        // On failure the DataSet may be returned without any table.
        HttpContext.Current.Trace.Write("DWUsers.GetAllUsers ERROR", ex.Message);
      }
      return ds;
    }

    /// <summary>
    /// Delete a user
    /// </summary>
    /// <param name="Name">Name of the user to delete</param>
    public static void DeleteUser(string Name, string IP)
    {
      try
      {
        // Locks are removed before the license. If removing the locks throws, the license is not
        // removed.
        DVSecure.RemoveAllLocksForUser(Name);
        DVLicense.RemoveSecureUserAccessLicense(Name, IP);
      }
      catch (Exception ex)
      {
        HttpContext.Current.Trace.Write("DWUsers.DeleteUser ERROR", ex.Message);
      }
    }
  }
}
