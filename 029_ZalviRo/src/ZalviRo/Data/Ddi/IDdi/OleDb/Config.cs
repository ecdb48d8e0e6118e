/*
 * Holds the settings of one named OLE DB configuration and moves them to and from ddioledb.ini,
 * using one section per configuration name. ReadConfig fills the connection string, the decoded
 * default credentials and several flags, falling back to built-in defaults for missing keys;
 * WriteConfig stores back a subset of them. Each method calls the base class first and then opens
 * its own ReadWriteConfigWithIni on the file. DdiX builds its connection string from these values.
 */
using System;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Data.Ddi.IDdi.OleDb
{
    public class Config : ZalviRo.Data.Ddi.IDdi.Config<ReadWriteConfigWithIni>
    {
        #region constants
        /// <summary>
        /// Must agree with getIniFileName, which returns it, and with the file that ReadConfig and
        /// WriteConfig open.
        /// </summary>
        public const string INI = "ddioledb.ini";
        public const string GeneralSection = "General";
        /// <summary>
        /// Matches a Password= entry at the start or after a semicolon. It captures the value
        /// unquoted up to the next semicolon, double-quoted with inner quotes doubled, or empty.
        /// ConnectionStringParser uses the same pattern.
        /// </summary>
        public const string ConnectionStringPasswordPattern = @"(?:(?:(?:[;]|^)[ ]*))(?:[p|P][a|A][s|S][s|S][w|W][o|O][r|R][d|D]=((?:[^"";][^;]*)|(?:[""](?:[^""]|(?:""""))*[""])|)(?:[;]?|$))";
        /// <summary>
        /// Same shape for a User ID= entry, with one space between the two words.
        /// </summary>
        public const string UserIdPasswordPattern = @"(?:(?:(?:[;]|^)[ ]*))(?:[u|U][s|S][e|E][r|R][ ][i|I][d|D]=((?:[^"";][^;]*)|(?:[""](?:[^""]|(?:""""))*[""])|)(?:[;]?|$))";
        #endregion

        #region variables
        /// <summary>
        /// default user;
        /// </summary>
        public string DefaultUser;

        /// <summary>
        /// default password;
        /// </summary>
        public string DefaultPass;
        
        /// <summary>
        /// Remember password;
        /// </summary>
        public bool RememberPassword;
        #endregion

        #region properties
        /// <summary>
        /// Connection String
        /// </summary>
        public string ConnectionString { get; set; }

        /// <summary>
        /// TreatObjectDataAsFloat set, if imported data with the ddi with unknown type (mesaures)
        /// should be imported as doubles instead of variants.
        /// </summary>
        public bool TreatObjectDataAsFloat { get; set; } 

        /// <summary>
        /// impersonate user.
        /// </summary>
        public bool ImpersonateUser { get; set; }

        /// <summary>
        /// IgnoreQuietMode?
        /// </summary>
        public bool IgnoreQuietMode { get; set; }

        /// <summary>
        /// Trace MDX queries?
        /// </summary>
        public bool TraceMDX { get; set; } 
        #endregion

        #region constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Config()
        {
            // These defaults equal the fallbacks ReadConfig uses for missing keys, so a new object
            // and one read from an empty section agree.
            this.TreatObjectDataAsFloat = true;
            this.ImpersonateUser = false;
            this.RememberPassword = false;
        }

        /// <summary>
        /// Constructor with parameter.
        /// </summary>
        /// <param name="configurationName"></param>
        public Config(string configurationName) : base (configurationName)
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Reads the configuration into this properties.
        /// </summary>
        /// <param name="configurationName">The configuration name.</param>
        public override void ReadConfig(string configurationName)
        {
            // The base part is read first, then this driver's keys from the section named
            // configurationName.
            base.ReadConfig(configurationName);
            IReadWriteConfig rwc = new ReadWriteConfigWithIni(INI);

            // A missing key yields a default string with #USER# and #PASS# markers in the
            // credential positions.
            this.ConnectionString = rwc.GetProfileString(configurationName, "ConnectionString",
                "Provider=MSOLAP.5;" +
                "Password=#PASS#;Persist Security Info=True;User ID=#USER#;" +
                "Initial Catalog=AdventureWorksDW2012Multidimensional-EE;Data Source=olap.server.example:8009;MDX Compatibility=1;" +
                "Safety Options=2;MDX Missing Member Mode=Error");

            // The stored user is trimmed, then decoded by base.uncrypt with getAdditionEntropy1;
            // an empty result becomes null, so null means no default user.
            this.DefaultUser = rwc.GetProfileString(configurationName, "DefaultUser", string.Empty).Trim();
            this.DefaultUser = base.uncrypt(this.DefaultUser, getAdditionEntropy1());
            if (string.Empty == this.DefaultUser)
            {
                this.DefaultUser = null;
            }

            // Decoded the same way but with getAdditionEntropy2, and again empty becomes null.
            this.DefaultPass = rwc.GetProfileString(configurationName, "DefaultPass", string.Empty).Trim();
            this.DefaultPass = base.uncrypt(this.DefaultPass, getAdditionEntropy2());
            if (string.Empty == this.DefaultPass)
            {
                this.DefaultPass = null;
            }

            // Integer keys act as flags: 0 is false and any other value, such as 1 or -1, is true.
            this.RememberPassword = rwc.GetProfileInt(configurationName, "RememberPassword", 0) != 0;

            // The key is spelled TreatObjectasFloat, as in WriteConfig; its default of 1 matches
            // the constructor.
            this.TreatObjectDataAsFloat = rwc.GetProfileInt(configurationName, "TreatObjectasFloat", 1) != 0;
            // ImpersonateUser, IgnoreQuietMode and TraceMDX are only read; WriteConfig never
            // stores them.
            this.ImpersonateUser = rwc.GetProfileInt(configurationName, "ImpersonateUser", 0) != 0;
            this.IgnoreQuietMode = rwc.GetProfileInt(configurationName, "IgnoreQuietMode", 0) != 0;
            this.TraceMDX = rwc.GetProfileInt(configurationName, "TraceMDX", 0) != 0;
        }

        /// <summary>
        /// Writes the configuration from this properties.
        /// </summary>
        /// <param name="configurationName"></param>
        public override void WriteConfig(string configurationName)
        {
            base.WriteConfig(configurationName);
            IReadWriteConfig rwc = new ReadWriteConfigWithIni(INI);

            rwc.WriteProfileString(configurationName, "ConnectionString", this.ConnectionString);

            // Encrypted with the same entropy ReadConfig uses to decode it, so the two methods
            // must change together.
            rwc.WriteProfileString(configurationName, "DefaultUser", this.crypt(this.DefaultUser, this.getAdditionEntropy1()));

            // With RememberPassword off, null is written in place of the encrypted password.
            if (!this.RememberPassword)
            {
                rwc.WriteProfileString(configurationName, "DefaultPass", null);
            }
            else
            {
                rwc.WriteProfileString(configurationName, "DefaultPass", this.crypt(this.DefaultPass, this.getAdditionEntropy2()));
            }

            rwc.WriteProfileInt(configurationName, "RememberPassword", this.RememberPassword);
            // Written as 1 or 0, which ReadConfig turns back into a bool through its nonzero test.
            rwc.WriteProfileInt(configurationName, "TreatObjectasFloat", this.TreatObjectDataAsFloat ? 1 : 0);
        }
        #endregion

        #region protected methods

        /// <summary>
        /// Returns the name of the ini-file;
        /// </summary>
        /// <returns></returns>
        protected override string getIniFileName()
        {
            return INI;
        } 
        #endregion
    }
}
