/*
 * Lists the license seats currently held by users, and releases a user's seat after first clearing
 * that user's locks. Both methods catch every exception and only write it to the ASP.NET trace. As
 * a result, callers get an empty `DataSet` or silently unchanged state on failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using DVBLL;

namespace DVWEB
{
    public static class DWUsers
    {
        public static DataSet GetAllUsers()
        {
            DataSet ds = new DataSet();
            try
            {
                PendingSecureUserList pList = DVLicense.GetSecureUserAccessLicenseList();
                // Rows are ordered by user name before they are added to the table.
                List<PendingSecureUser> sortedList = pList.OrderBy(psu => psu.User).ToList();

                // All five columns are untyped, so every value is stored as a string.
                DataTable table = new DataTable();
                table.Columns.Add("License");
                table.Columns.Add("Product");
                table.Columns.Add("Name");
                table.Columns.Add("IP");
                table.Columns.Add("Lifetime");
                DataRow row;
                foreach (PendingSecureUser psu in sortedList)
                {
                    row = table.NewRow();
                    // Any license type other than CAL is shown as "Concurrent", and any product
                    // other than WebPortal as "Connect".
                    row[0] = psu.Type == DVLicense.ual_lictype.ual_licCAL ? "CAL" : "Concurrent";
                    row[1] = psu.Prod == DVLicense.ual_prod.ual_prodWebPortal ? "WebPortal" : "Connect";
                    row[2] = psu.User;
                    row[3] = psu.IP == "unknown" ? Resources.Resources.UnknownIP : psu.IP;
                    row[4] = psu.Lifetime;
                    table.Rows.Add(row);
                }
                ds.Tables.Add(table);
            }
            catch (Exception ex)
            {
                // If the failure happens before `Tables.Add`, the returned `DataSet` has no tables
                // at all, so callers must not assume `Tables[0]` exists.
                HttpContext.Current.Trace.Write("DWUsers.GetAllUsers ERROR", ex.Message);
            }
            return ds;
        }

        public static void DeleteUser(String Name, String IP)
        {
            try
            {
                // Locks are cleared before the license is removed; if clearing throws, the license
                // removal is skipped.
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
