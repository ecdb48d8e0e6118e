using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Class CnDDSLogin
    /// </summary>
    [Guid("13D2E437-0605-4901-87D0-EF2141AE1F26")]
    [ComVisible(true)]
    public class CnDDSLogin : ICnDDSLogin
    {
        /// <summary>
        /// Plain COM-visible holder for a data-source login. Values are stored as given.
        /// </summary>
        private String _Company;        
        /// <summary>
        /// Gets or sets the company.
        /// </summary>
        /// <value>The company.</value>
        public String Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        private String _UserID;
        /// <summary>
        /// Gets or sets the user ID.
        /// </summary>
        /// <value>The user ID.</value>
        public String UserID
        {
            get { return _UserID; }
            set { _UserID = value; }
        }        

        private String _Datasource;
        /// <summary>
        /// Gets or sets the datasource.
        /// </summary>
        /// <value>The datasource.</value>
        public String Datasource
        {
            get { return _Datasource; }
            set { _Datasource = value; }
        }

        private String _DSLogin;
        /// <summary>
        /// Gets or sets the DS login.
        /// </summary>
        /// <value>The DS login.</value>
        public String DSLogin
        {
            get { return _DSLogin; }
            set { _DSLogin = value; }
        }


        private String _DSPassword;
        /// <summary>
        /// Gets or sets the DS password.
        /// </summary>
        /// <value>The DS password.</value>
        public String DSPassword
        {
            get { return _DSPassword; }
            // Returned exactly as it was stored.
            set { _DSPassword = value; }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="CnDDSLogin"/> class.
        /// </summary>
        /// <param name="company">The company.</param>
        /// <param name="userID">The user ID.</param>
        /// <param name="dataSource">The data source.</param>
        /// <param name="dsLogin">The DS login.</param>
        /// <param name="dsPassword">The DS password.</param>
        public CnDDSLogin(String company, String userID, String dataSource, String dsLogin, String dsPassword)
        {
            // The parameterless constructor below leaves every property null, which lets COM
            // clients create an instance and fill it in.
            Company = company;
            UserID = userID;
            Datasource = dataSource;
            DSLogin = dsLogin;
            DSPassword = dsPassword;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CnDDSLogin"/> class.
        /// </summary>
        public CnDDSLogin()
        {

        }
    }
}
