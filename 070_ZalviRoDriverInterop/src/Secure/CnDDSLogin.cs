/*
 * Holds five strings that describe a data-source login (company, user, data source, login name and
 * password) and exposes them to COM through ICnDDSLogin. Values are stored exactly as given, with
 * no checks, so null or empty strings pass straight through.
 */
using System;

using System.Runtime.InteropServices;


namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ComVisible with this fixed Guid lets COM clients create the class by that class ID, so
    /// changing the Guid breaks clients registered with the old one.
    /// </summary>
    [ComVisible(true)]
    [Guid("13D2E437-0605-4901-87D0-EF2141AE1F26")]
    public class CnDDSLogin : ICnDDSLogin
    {
        private string _Company;
        private string _UserID;
        private string _Datasource;
        private string _DSLogin;
        private string _DSPassword;

        public string Company 
        { 
            get 
            {
                return _Company;
            }
            set
            {
                _Company = value;  
            } 
        }
        public string UserID
        {
            get
            {
                return _UserID;
            }
            set
            {
                _UserID = value;
            }
        }
        public string Datasource
        {
            get
            {
                return _Datasource;
            }
            set
            {
                _Datasource = value;
            }
        }
        public string DSLogin
        {
            get
            {
                return _DSLogin;
            }
            set
            {
                _DSLogin = value;
            }
        }
        public string DSPassword
        {
            get
            {
                return _DSPassword;
            }
            set
            {
                _DSPassword = value;
            }
        }

        /// <summary>
        /// Assigns through the property setters, which store each argument unchanged.
        /// </summary>
        public CnDDSLogin(string company, string userID, string dataSource, string dsLogin, string dsPassword)
        {
            Company = company;
            UserID = userID;
            Datasource = dataSource;
            DSLogin = dsLogin;
            DSPassword = dsPassword;
        }

        /// <summary>
        /// COM can only create the class through a public parameterless constructor; every field
        /// then stays null until a client sets it.
        /// </summary>
        public CnDDSLogin()
        {

        }
    }
}
