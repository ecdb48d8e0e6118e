/*
 * Builds a one-table DataSet with a single Group column, adding one row for each group name that
 * the Windows authentication lookup returns for the configured directory type.
 */
using System.Data;
using ZalviRo.Secure.UserManagement;
using DVBLL;

namespace DVWEB
{
    public static class DWGroupItems
    {
        public static DataSet GetGroupItems()
        {
            DataTable dt0 = new DataTable();
            dt0.Columns.Add (new DataColumn ("Group", typeof(string)));
            string[] groups = WindowsAuthentication.GetAllGroups ( Global.AuthWinDirectoryType );
            for(int i = 0; i < groups.Length; i++)
            {
                DataRow r = dt0.NewRow ();
                r [0] = groups [i];
                dt0.Rows.Add (r);
            }

            DataSet dst = new DataSet();
            dst.Tables.Add(dt0);

            return dst;
        }
    }
}
