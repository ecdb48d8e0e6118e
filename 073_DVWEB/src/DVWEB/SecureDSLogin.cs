/*
 * Serializable holder that copies a data source name, login and password from a CnDDSLogin; the
 * empty constructor leaves all three as empty strings.
 */
using ZalviRo.Driver.Interop.Secure;

namespace DVWEB
{
    [System.Serializable]
    public class SecureDSLogin
    {
        public string DataSource = string.Empty;
        public string DSLogin = string.Empty;
        public string DSPassword = string.Empty;

        public SecureDSLogin()
        {
        }

        public SecureDSLogin(CnDDSLogin zalviroLogin)
        {
            this.DataSource = zalviroLogin.Datasource;
            this.DSLogin = zalviroLogin.DSLogin;
            this.DSPassword = zalviroLogin.DSPassword;
        }
    }
}
