// Stands in for the native security server's secure helper: the COM class D5DB9FE2-E4E8-11D1-BF9C-400000000113 that DVBLL.DVSecurity
// creates for a user's data sources and data-source logins. COM can't be had under Mono (creating the object aborts the
// process). It answers from the security database through 070's clients (the Driver service), for the default company.
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Driver.Interop.Secure;

namespace SECHLPSXLib
{
    public class SecureHelper
    {
        private const string Company = "";

        private static ZalviroUsersManagement Users(string user)
        {
            var users = new ZalviroUsersManagement();
            users.InitConnection(user, Guid.NewGuid().ToString("N"));
            return users;
        }

        /// <summary>The data sources of the security database (the engine narrows them by the user's groups).</summary>
        public string[] GetDDIsForUser(string user)
        {
            using (var ddis = new ZalviroDDIsManagement())
            {
                ddis.InitConnection(user, Guid.NewGuid().ToString("N"));
                return ddis.GetAllDDIAliases(Company, false);
            }
        }

        public string[] GetDDIsForUserDomains(string[] userDomains)
        {
            return GetDDIsForUser(string.Empty);
        }

        /// <summary>The key of the stored Power BI password, which the portal's token manager (PowerBITokenManager) decrypts with.</summary>
        private const string PowerBIPasswordKey = "<encryption-key>";

        /// <summary>
        /// One "data source TAB login" entry per login of the user (what the identification page lists); the entry of the
        /// Power BI reports data source also carries its stored password (the refresh token the portal's token manager reads),
        /// encrypted as the token manager reads it.
        /// </summary>
        public string[] GetDataSourceLoginsForUser(string user)
        {
            var crypt = new ZalviRo.Driver.WCF.ZalviRoCrypt();
            crypt.SetKey(PowerBIPasswordKey, ZalviRo.Driver.WCF.EncryptMode.RijndaelManaged);
            using (var users = Users(user))
                return (users.GetUserDataSourceLogins(Company, user) ?? new ICnDDSLogin[0])
                    .Select(l => l.Datasource + "\t" + l.DSLogin + (l.Datasource == DVBLL.PowerBI.Helper.DdiForPowerBIReportsDefaultDSN ? "\t" + crypt.EncryptString(l.DSPassword ?? string.Empty) : "")).ToArray();
        }

        public void AddDataSourceLogin(string aliasDDI, string user, string login, string password)
        {
            UpdateDataSourceLogin(aliasDDI, user, aliasDDI, user, login, password);
        }

        public void DeleteDataSourceLogin(string aliasDDI, string user)
        {
            using (var users = Users(user))
                users.SetUserLogins(Company, user, Others(users, aliasDDI, user).ToArray());
        }

        public void UpdateDataSourceLogin(string aliasDDI, string user, string newAliasDDI, string newUser, string newLogin, string newPassword)
        {
            using (var users = Users(user))
            {
                List<ICnDDSLogin> logins = Others(users, aliasDDI, user);
                logins.Add(new CnDDSLogin(Company, newUser, newAliasDDI, newLogin, newPassword));
                users.SetUserLogins(Company, user, logins.ToArray());
            }
        }

        private static List<ICnDDSLogin> Others(ZalviroUsersManagement users, string aliasDDI, string user)
        {
            return (users.GetUserDataSourceLogins(Company, user) ?? new ICnDDSLogin[0]).Where(l => !string.Equals(l.Datasource, aliasDDI, StringComparison.OrdinalIgnoreCase)).ToList();
        }
    }
}
