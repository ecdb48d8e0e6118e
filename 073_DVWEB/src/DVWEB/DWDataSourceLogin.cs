/*
 * Lists, adds, updates and deletes the current user's stored data-source logins through
 * DVSecurity, with DWState.DVUser.User identifying the user in every call. DVSecurity returns
 * logins as tab-separated data-source and user-ID pairs, which are turned into DataSourceLogin
 * items. The write methods return an empty string on success, and otherwise a localized message or
 * the exception message, which is also written to the ASP.NET trace.
 */
using System;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using ZalviRo.Secure.UserManagement;

namespace DVWEB
{
    public class DataSourceLogin
    {
        #region Fields
        private string _DataSource = string.Empty;
        private string _UserID = string.Empty;
        private string _Password = string.Empty;
        #endregion

        #region Constructors
        public DataSourceLogin(string datasource, string userid)
        {
            this.DataSource = datasource;
            this.UserID = userid;
        }
        #endregion

        #region Properties
        public string DataSource
        {
            get { return _DataSource; }
            set { _DataSource = value; }
        }
        public string UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }
        /// <summary>
        /// The getter always returns a fixed mask; the value given to the setter is kept in
        /// _Password and never returned.
        /// </summary>
        public string Password
        {
            get { return "*******"; }
            set { _Password = value; }
        }
        #endregion
    }

    public class DWDataSourceLoginItems
    {
        #region GetDataSourceLoginItems
        public static List<DataSourceLogin> GetDataSourceLoginItems() {
            List<DataSourceLogin> ListDS = new List<DataSourceLogin>();
            // A null result from DVSecurity yields an empty list.
            string[] dsslogins = DVSecurity.GetDataSourceLogins(DWState.DVUser.User, false);
            if (dsslogins != null) {
                for (int li = 0; li < dsslogins.Length; ++li) {
                    // Each entry must split on the tab into exactly two parts, data source and
                    // user ID. For example, "db\tsa" becomes one item, while entries with one or
                    // three parts are skipped.
                    string[] slogin = dsslogins[li].Split('\x09');
                    if (slogin.Length == 2) {
                        ListDS.Add(new DataSourceLogin(slogin[0], slogin[1]));
                    }
                }
            }

            return ListDS;
        }
        #endregion

        #region InsertDataSourceLogin
        /// <summary>
        /// Blank or whitespace-only logins are rejected with a localized message before DVSecurity
        /// is called. A null login throws inside the try block, and its message is returned.
        /// </summary>
        public static string InsertDataSourceLogin(string DataSource, string Login, string Password) {
            try {
                if (Login.Trim() == string.Empty) {
                    return Resources.Resources.DS_EmptyLoginNotAllowed;
                }

                DVSecurity.AddDataSourceLogin(DataSource, DWState.DVUser.User, Login, Password);
            }
            catch (Exception ex) {
                HttpContext.Current.Trace.Write("DWDataSourceLoginItems.InsertDataSourceLogin ERROR", ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }
        #endregion

        #region DeleteDataSourceLoginItem
        public static string DeleteDataSourceLoginItem(string DataSource, string UserID, string Password) {
            try {
                // The entry is identified only by the data source and the current user.
                DVSecurity.DeleteDataSourceLogin(DataSource, DWState.DVUser.User);
            }
            catch (Exception ex) {
                HttpContext.Current.Trace.Write("DWDataSourceLoginItems.InsertDataSourceLogin ERROR", ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }
        #endregion

        #region UpdateDataSourceLoginItem
        /// <summary>
        /// The first three parameters are the new values and the last three describe the existing
        /// entry. The entry is located by the old DataSource and the current user, then replaced
        /// with the new data source, login and password.
        /// </summary>
        public static string UpdateDataSourceLoginItem(
                    string DataSource2, string UserID2,
                    string Password2, string DataSource, string UserID, string Password) {
            try {
                // The same blank-login rule as insert, applied to the new login.
                if (UserID2.Trim() == string.Empty) {
                    return Resources.Resources.DS_EmptyLoginNotAllowed;
                }

                DVSecurity.UpdateDataSourceLogin(DataSource, DWState.DVUser.User,
                        DataSource2, DWState.DVUser.User, UserID2, Password2);
            }
            catch (Exception ex) {
                HttpContext.Current.Trace.Write("DWDataSourceLoginItems.InsertDataSourceLogin ERROR", ex.Message);
                return ex.Message;
            }

            return string.Empty;
        }
        #endregion
    }
}
