/*
 * Exposes to COM a small API for changing the ORM cache's connection settings: the server name, a
 * SQL Server login, or a Windows login with its domain. The constructor loads the ORM cache
 * configuration once, each setter changes its Connection object in memory, and nothing is stored
 * until Save is called. The string-password overloads turn the password into a SecureString, pass
 * it to the matching "2" method, and then wipe the plain string.
 */
using System;
using System.Security;
using ZalviRo.Core.Strings;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("4C7768C1-3CDA-4FA0-BBC1-3F76D3B8482F")]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(IConfigureTabularDataOrmCache))]
    public class ConfigureTabularDataOrmCache : IConfigureTabularDataOrmCache
    {
        private OrmCache.Config.OrmCacheConfig _config;

        public ConfigureTabularDataOrmCache()
        {
            // DummyConfig serves only as the type argument; its GetINI and getIniFileName throw
            // NotImplementedException if called.
            this._config = DdiX<DummyConfig>.GetOrmCacheConfig();
        }

        public void SetServerName(string name)
        {
            this._config.Connection.ServerName = name;
        }

        public void SetSqlServerLogin(string userId, string password, bool wipePassword = true)
        {
            try
            {
                // A blank or whitespace password becomes null, so SetPassword receives null and
                // that original string is not wiped.
                if (String.IsNullOrWhiteSpace(password))
                    password = null;
                this.SetSqlServerLogin2(userId, password?.ToSecureString());
            }
            finally
            {
                // The wipe is in the finally block, so it runs even when the conversion or the
                // setter throws.
                if (wipePassword && password != null)
                    password.Wipe();
            }
        }
        public void SetSqlServerLogin2(string userId, SecureString password)
        {
            this._config.Connection.SetPassword(password);
            this._config.Connection.UserID = userId;
        }

        public void SetWindowsLogin(string userId, string password, string domain, bool wipePassword = true)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(password))
                    password = null;
                this.SetWindowsLogin2(userId, password?.ToSecureString(), domain);
            }
            finally
            {
                if (wipePassword && password != null)
                    password.Wipe();
            }
        }
        /// <summary>
        /// When userId holds a domain, it replaces the domain argument: "CORP\jdoe" gives domain
        /// "CORP" and user "jdoe", and "jdoe@corp" gives domain "corp" and user "jdoe".
        /// </summary>
        public void SetWindowsLogin2(string userId, SecureString password, string domain)
        {
            if (userId != null)
            {
                var split = userId.Split(_backslash);
                // A backslash takes precedence over '@'; with several backslashes only the first
                // two parts are used, so "a\b\c" gives domain "a" and user "b".
                if (split.Length > 1)
                {
                    domain = split[0];
                    userId = split[1];
                }
                else
                {
                    split = userId.Split(_arobas);
                    if (split.Length > 1)
                    {
                        domain = split[1];
                        userId = split[0];
                    }
                }
            }
            // A null userId skips the parsing and is stored as it is, with the domain argument
            // unchanged.
            this._config.Connection.WindowsUserID = userId;
            this._config.Connection.SetWindowsPassword(password);
            this._config.Connection.WindowsDomain = domain;
        }

        public void Save()
        {
            this._config.Save();
        }

        /// <summary>
        /// Shared separator arrays for the Split calls in SetWindowsLogin2.
        /// </summary>
        private static char[] _backslash = new char[] { '\\' };
        private static char[] _arobas = new char[] { '@' };

        private class DummyConfig : Config
        {
            protected override string GetINI()
            {
                throw new NotImplementedException();
            }

            protected override string getIniFileName()
            {
                throw new NotImplementedException();
            }
        }
    }
}
