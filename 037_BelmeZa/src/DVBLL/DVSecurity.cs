/*
 * Builds the user and password strings sent to the security server for each authentication mode.
 * It also wraps calls to the server's secure helper for data source logins and for the DDIs a user
 * or user domain may use. Each wrapper creates a fresh helper through CreateSecureHelper, so no
 * helper state is kept between calls. Unless the caller asks otherwise, the lookups drop the entry
 * for the default Power BI data source defined in PowerBI.Helper.
 */
using System;
using System.Linq;
using ZalviRo.Configuration.Common;
using System.Data;
using System.Data.SqlClient;
using SECHLPSXLib;
using ZalviRo.Secure.UserManagement;

namespace DVBLL
{
    public static class DVSecurity
    {
        /// <summary>
        /// DDILogin and Radius share their values with DDI and RADIUS, so a switch on either name
        /// takes the same case.
        /// </summary>
        public enum AuthMode
        {
            None = 0,
            Windows = 1,
            ZALVIRO = 2,
            DDI = 3,
            RADIUS = 4,
            // the names the export task page gives them
            DDILogin = DDI,
            Radius = RADIUS
        }

        /// <summary>
        /// The cast keeps the numeric value, so the result is right only while both enums number
        /// their modes the same way.
        /// </summary>
        public static UserAndAuthenticationMode.AuthMode ToUserManagementAuthMode(this AuthMode authMode)
        {
            return (UserAndAuthenticationMode.AuthMode)authMode;
        }

    
        /// <summary>
        /// Shifts every character up by one code point, e.g. "NT" becomes "OU"; an empty string
        /// gives an empty string.
        /// </summary>
        private static string Plus1(string s)
        {
            string ret = string.Empty;

            for(int i = 0; i < s.Length; i++)
                ret += (char)(s[i] + 1);
            
            return ret;
        }


        public static string BuildDVUser(AuthMode authMode, string user)
        {
            string ret;
            const char delimiter = (char)1;
            string szCombo = string.Empty;

            switch (authMode)
            {
                case AuthMode.ZALVIRO:
                    return user; 
                case AuthMode.Windows: szCombo = "NT";
                    break;
                case AuthMode.DDI: szCombo = "DDI";
                    break;
                case AuthMode.RADIUS: szCombo = "RADIUS";
                    break;
            }

            ret = szCombo + delimiter;

            ret += user;

            // char plus string concatenates, so the delimiter is inserted as text and is not added
            // numerically.
            ret += delimiter + Plus1(ret);


            return ret;
        }
        /// <summary>
        /// Only ZALVIRO and DDI pass the password on; Windows, RADIUS, None and any other value
        /// give null.
        /// </summary>
        public static string BuildDVPassword(AuthMode authMode, string password)
        {
            switch (authMode)
            {
                case AuthMode.ZALVIRO:
                case AuthMode.DDI:
                    return password;
                case AuthMode.Windows:
                case AuthMode.RADIUS:
                    return null;
            }

            return null;
        }

        /// <summary>
        /// Task encryption always uses the RADIUS form of the user string.
        /// </summary>
        public static string BuildUserForTaskEncryption(string user)
        {
            return DVBLL.DVSecurity.BuildDVUser(DVBLL.DVSecurity.AuthMode.RADIUS, user);
        }

        /// <summary>The security server's secure helper (COM); under Mono, which has no COM, its stand-in (stubs/SECHLPSXLib).</summary>
        private static dynamic CreateSecureHelper()
        {
            return Type.GetType("Mono.Runtime") != null ? new SECHLPSXLib.SecureHelper() : Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D5DB9FE2-E4E8-11D1-BF9C-400000000113")));
        }

        public static string[] GetDDisFromUserDomains(string[] UserDomains, bool bIncludePowerBI = false)
        {

            dynamic SecureHelper = CreateSecureHelper();

            string[] ret = SecureHelper.GetDDIsForUserDomains(UserDomains);

            // A null array from the helper is returned as is; only a non-null array is filtered.
            if (ret != null && !bIncludePowerBI)
                ret = ret.Where(x => x != PowerBI.Helper.DdiForPowerBIReportsDefaultDSN).ToArray();

            return ret;
        }

        public static string[] GetDDisFromUser(string User, bool bIncludePowerBI = false)
        {

            dynamic SecureHelper = CreateSecureHelper();
            string[] ret = SecureHelper.GetDDIsForUser(User);


            if (ret != null && !bIncludePowerBI)
                ret = ret.Where(x => x != PowerBI.Helper.DdiForPowerBIReportsDefaultDSN).ToArray();

            return ret;
        }
        public static string[] GetDataSourceLogins(string User, bool bIncludePowerBI = false)
        {
            dynamic SecureHelper = CreateSecureHelper();
            string[] ret = SecureHelper.GetDataSourceLoginsForUser(User);

            // Each entry is tab-separated with the data source alias first, so the filter compares
            // only that first field.
            if (ret != null && !bIncludePowerBI)
                ret = ret.Where(x => x.Split('\t')[0] != PowerBI.Helper.DdiForPowerBIReportsDefaultDSN).ToArray();

            return ret;
        }

        public static void AddDataSourceLogin(string AliasDDI, string User, string Login, string Password)
        {
            dynamic SecureHelper = CreateSecureHelper();
            SecureHelper.AddDataSourceLogin(AliasDDI, User, Login, Password);

        }

        public static void DeleteDataSourceLogin(string AliasDDI, string User)
        {
            dynamic SecureHelper = CreateSecureHelper();
            SecureHelper.DeleteDataSourceLogin(AliasDDI, User);
        }


        public static void UpdateDataSourceLogin(string AliasDDI, string User, string newAliasDDI, string newUser, string newLogin, string newPassword)
        {
            dynamic SecureHelper = CreateSecureHelper();

            SecureHelper.UpdateDataSourceLogin(AliasDDI, User, newAliasDDI, newUser, newLogin, newPassword);
        }

        public static string GetPowerBILogin(string User)
        {
            dynamic SecureHelper = CreateSecureHelper();
            string[] loginEntries = SecureHelper.GetDataSourceLoginsForUser(User);
            if (loginEntries == null)
                return null;

            // Returns the whole tab-separated entry for the default Power BI data source, or null
            // when the user has none.
            return loginEntries.Where(x => x.Split('\t')[0] == PowerBI.Helper.DdiForPowerBIReportsDefaultDSN).FirstOrDefault();
        }
    }

}
