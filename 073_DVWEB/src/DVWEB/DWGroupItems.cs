using System.Data;

using ZalviRo.Secure.UserManagement;

namespace DVWEB
{
    /// <summary>
    /// Provides the list of groups from the directory server
    /// </summary>
    public static class DWGroupItems
    {
        /// <summary>
        /// Returns DataSet listing groups from AD server
        /// </summary>
        /// <returns>DataSet of groups</returns>
        public static DataSet GetGroupItems()
        {
            // A single "Group" column, with one row per group name in the order returned. An empty
            // group list gives an empty table.
            DataTable dt = new DataTable();
            dt.Columns.Add(new DataColumn("Group", typeof(string)));

            string[] grps = WindowsAuthentication.GetAllGroups(Global.AuthWinDirectoryType);

            for (int ii = 0; ii < grps.Length; ii++)
            {
                DataRow dr = dt.NewRow();
                dr[0] = grps[ii];
                dt.Rows.Add(dr);
            }

            DataSet ds = new DataSet();
            ds.Tables.Add(dt);

            return ds;
        }
    }
}
