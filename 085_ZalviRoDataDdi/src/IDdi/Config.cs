using System;
using System.Security.Cryptography;
using System.Text;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.IDdi
{
    /// <summary>
    /// Base of the drivers' configurations: one section per configuration name in the driver's own
    /// settings file (getIniFileName), read and written through TReadWriteConfig. Subclasses add their
    /// keys in ReadConfig/WriteConfig and keep secrets with crypt/uncrypt (DPAPI, one entropy per field).
    /// </summary>
    public abstract class Config<TReadWriteConfig>
        where TReadWriteConfig : ReadWriteConfigBase, new()
    {
        private string configurationName;

        public string ConfigurationName => configurationName;

        protected Config()
        {
        }

        /// <summary>
        /// Reads the named configuration at once.
        /// </summary>
        protected Config(string configurationName)
        {
            ReadConfig(configurationName);
        }

        /// <summary>
        /// The settings file of the driver, e.g. "ddioledb.ini".
        /// </summary>
        protected abstract string getIniFileName();

        /// <summary>
        /// Points the configuration at the named section and reads it (the drivers call this on connect).
        /// </summary>
        public void SetConfigurationName(string configurationName)
        {
            ReadConfig(configurationName);
        }

        /// <summary>
        /// The store over this driver's settings file.
        /// </summary>
        protected TReadWriteConfig GetReadWriteConfig()
        {
            var rwc = new TReadWriteConfig();
            rwc.SetParameters(getIniFileName());
            return rwc;
        }

        public virtual void ReadConfig(string configurationName)
        {
            this.configurationName = configurationName;
        }

        public virtual void WriteConfig(string configurationName)
        {
            this.configurationName = configurationName;
        }

        /// <summary>
        /// Copies what this base holds (the configuration name) into another configuration.
        /// </summary>
        protected void CopyProperties(Config<TReadWriteConfig> target)
        {
            target.configurationName = this.configurationName;
        }

        protected virtual byte[] getAdditionEntropy1()
        {
            return Encoding.UTF8.GetBytes(getIniFileName() + "|1");
        }

        protected virtual byte[] getAdditionEntropy2()
        {
            return Encoding.UTF8.GetBytes(getIniFileName() + "|2");
        }

        /// <summary>
        /// Protects a value for the settings file; null and blank values stay as they are.
        /// </summary>
        protected string crypt(string s, byte[] additionalEntropy)
        {
            if (string.IsNullOrWhiteSpace(s))
                return s;
            return ZalviRo.dordelix.Cryptography.Helper.Protect(s, DataProtectionScope.LocalMachine, additionalEntropy);
        }

        /// <summary>
        /// Reads back a value written by crypt; a value that is not protected is returned unchanged.
        /// </summary>
        protected string uncrypt(string s, byte[] additionalEntropy)
        {
            if (string.IsNullOrWhiteSpace(s))
                return s;
            if ((s.Length >= 3) && (s[2] == '-') && Uri.IsHexDigit(s[0]) && Uri.IsHexDigit(s[1]))
                return ZalviRo.dordelix.Cryptography.Helper.Unprotect(s, DataProtectionScope.LocalMachine, additionalEntropy);
            return s;
        }
    }
}
