/*
 * Root configuration section for the cache: switches for write locking and reference counting, a
 * lookup lock retry count, a log4net start-up flag, and the nested Connection and Cleanup
 * elements. ShouldSave reads both passwords of Connection only for the side effect of their
 * getters, which encrypt any clear text, then answers true only if such a conversion has happened.
 */
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;
using System.Configuration;
using System.Security;

namespace ZalviRo.TabularData.OrmCache.Config
{
    public class OrmCacheConfig : CustomConfigSection<OrmCacheConfig>
    {
        public OrmCacheConfig() : base()
        {
        }

        /// <summary>
        /// The Windows password is read first, then the SQL one; either conversion sets the same
        /// flag. Since the flag is never cleared here, every later call on this instance also
        /// answers true.
        /// </summary>
        protected override bool ShouldSave()
        {
            Connection.GetWindowsPassword();
            Connection.GetPassword();

            if (Connection.ClearTextPasswordWasEncrypted)
                return true;

            return false;
        }

        [ConfigurationProperty("DisableWriteLock")]
        public bool DisableWriteLock
        {
            get { return ((bool)(this["DisableWriteLock"])); }
            set { this["DisableWriteLock"] = value; }
        }

        [ConfigurationProperty("DisableReferenceCount")]
        public bool DisableReferenceCount
        {
            get { return ((bool)(this["DisableReferenceCount"])); }
            set { this["DisableReferenceCount"] = value; }
        }

        [ConfigurationProperty("LookupEntryLockRetry")]
        public int LookupEntryLockRetry
        {
            get 
            { 
                int i = (int)this["LookupEntryLockRetry"];

                // When the value is 0, the getter stores 10 through the setter if the element is
                // writable and returns 10, so 10 is the effective default.
                if (i == 0) // 0 is not accepted from the ConfigurationProperty stand point
                {
                    i = 10;
                    if (!this.IsReadOnly())
                        this.LookupEntryLockRetry = i;
                }

                return i;
            }
            set { this["LookupEntryLockRetry"] = value; }
        }

        [ConfigurationProperty("TryInitLog4Net")]
        public bool TryInitLog4Net
        {
            get { return ((bool)(this["TryInitLog4Net"])); }
            set { this["TryInitLog4Net"] = value; }
        }

        /// <summary>
        /// Nested element holding server, catalog and credentials; its password getters can rewrite
        /// its own fields.
        /// </summary>
        [ConfigurationProperty("Connection")]
        public ConnectionSettings Connection
        {
            get { return ((ConnectionSettings)(this["Connection"])); }
            set { this["Connection"] = value; }
        }

        [ConfigurationProperty("Cleanup")]
        public CleanupSettings Cleanup
        {
            get { return ((CleanupSettings)(this["Cleanup"])); }
            set { this["Cleanup"] = value; }
        }
    }
}
