/*
 * Holds the Power BI connection settings for a named configuration and stores them in an INI file,
 * one section per configuration name. ReadConfig and WriteConfig first call the base class and
 * then read or write each property under its own key in that section. The client secret goes
 * through the encrypted accessors, and booleans are stored as 0/1 integers. A default proxy shared
 * by all configurations lives in the General section of a separate INI file and is handled by the
 * static methods. WebProxy shows the stored proxy definition only while the proxy flag is on.
 */
using System;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
    public class Config : Config<ReadWriteConfigWithIni>, ICloneable, IDisposable
    {
        #region Constants

        public const string INI = "ddiPowerBI.ini";

        public const string GeneralSection = "General";

        #endregion

        #region Instance variables

        private bool _disposed = false;

        #endregion

        #region Destructor

        ~Config()
        {
            Dispose();
        }
        #endregion

        #region Properties

        public string TenantId
        {
            get;
            set;
        }

        public string ClientId
        {
            get;
            set;
        }

        public string ClientSecret
        {
            get;
            set;
        }

        public string RedirectUri
        {
            get;
            set;
        }

        public bool DisableCatalogCache
        {
            get;
            set;
        }

        public bool WebProxyEnabled
        {
            get;
            set;
        }

        public string WebProxy
        {
            get
            {
                // While the proxy is disabled this returns empty even if a definition is stored,
                // so callers need only test for empty.
                if (!WebProxyEnabled)
                {
                    return string.Empty;
                }

                // The stored value is trimmed so that whitespace around it in the INI file is not
                // passed on as part of the proxy.
                return StoredWebProxyDefinition.Trim();
            }
        }

        public string StoredWebProxyDefinition
        {
            get;
            set;
        }

        public string DVWebSiteHostNameOrIpAddress
        {
            get;
            set;
        }
        #endregion

        #region Constructors

        public Config()
        {
        }

        public Config(string configurationName) : base(configurationName)
        {
        }
        #endregion

        #region Public methods

        public override void ReadConfig(string configurationName)
        {
            base.ReadConfig(configurationName);

            // Each call opens its own accessor on the same INI file that getIniFileName reports to
            // the base class, and every key below is read from the section named by
            // configurationName.
            IReadWriteConfigWithEncryption storage = new ReadWriteConfigWithIni(INI);

            TenantId = storage.GetProfileString(configurationName, "TenantId", string.Empty);

            ClientId = storage.GetProfileString(configurationName, "ClientId", "00000000-0000-0000-0000-000000000000");

            // The secret is read with the encrypted accessor to match WriteCryptedProfileString in
            // WriteConfig; the key must use the encrypted pair on both sides.
            ClientSecret = storage.GetCryptedProfileString(configurationName, "ClientSecret", string.Empty);

            RedirectUri = storage.GetProfileString(configurationName, "RedirectUri", "https://login.live.com/oauth20_desktop.srf");

            // Any non-zero integer reads as true, so 2 gives true; a missing key yields the
            // default 0 and therefore false.
            DisableCatalogCache = (storage.GetProfileInt(configurationName, "DisableCatalogCache", 0) != 0);

            WebProxyEnabled = (storage.GetProfileInt(configurationName, "WebProxyEnabled", 0) != 0);

            StoredWebProxyDefinition = storage.GetProfileString(configurationName, "WebProxy", string.Empty);

            DVWebSiteHostNameOrIpAddress = storage.GetProfileString(configurationName, "DVWebSiteHostNameOrIpAddress", string.Empty);
            // A value made only of whitespace becomes empty, so later code needs only an empty
            // check to see that no host is set.
            if (string.IsNullOrWhiteSpace(DVWebSiteHostNameOrIpAddress))
            {
                DVWebSiteHostNameOrIpAddress = string.Empty;
            }
        }

        public override void WriteConfig(string configurationName)
        {
            base.WriteConfig(configurationName);

            IReadWriteConfigWithEncryption storage = new ReadWriteConfigWithIni(INI);

            storage.WriteProfileString(configurationName, "TenantId", TenantId);

            storage.WriteProfileString(configurationName, "ClientId", ClientId);

            storage.WriteCryptedProfileString(configurationName, "ClientSecret", ClientSecret);

            storage.WriteProfileString(configurationName, "RedirectUri", RedirectUri);

            storage.WriteProfileInt(configurationName, "DisableCatalogCache", DisableCatalogCache ? 1 : 0);

            storage.WriteProfileInt(configurationName, "WebProxyEnabled", WebProxyEnabled ? 1 : 0);

            // A null definition is written as an empty string, and the same holds for the host
            // name below.
            storage.WriteProfileString(configurationName, "WebProxy", StoredWebProxyDefinition ?? string.Empty);

            storage.WriteProfileString(configurationName, "DVWebSiteHostNameOrIpAddress", DVWebSiteHostNameOrIpAddress ?? string.Empty);
        }

        /// <summary>
        /// The default proxy is read from aliases.ini rather than the per-configuration file, with
        /// null passed as the default for a missing key.
        /// </summary>
        public static string GetDefaultWebProxy()
        {
            IReadWriteConfig storage = new ReadWriteConfigWithIni("aliases.ini");
            return storage.GetProfileString(GeneralSection, "PowerBIWebProxy", null);
        }

        public static void SetDefaultWebProxy(string proxy)
        {
            IReadWriteConfig storage = new ReadWriteConfigWithIni("aliases.ini");
            storage.WriteProfileString(GeneralSection, "PowerBIWebProxy", proxy);
        }

        public static void RemoveDefaultWebProxy(string proxy)
        {
            SetDefaultWebProxy(null);
        }

        /// <summary>
        /// This names the file for the base class, the same INI that ReadConfig and WriteConfig
        /// open directly.
        /// </summary>
        protected override string getIniFileName()
        {
            return INI;
        }

        public object Clone()
        {
            var cfg = new Config();

            base.CopyProperties(cfg);

            return cfg;
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
            }
        }
        #endregion
    }
}
