/*
 * Configuration element holding the retry count for creating a cache entry lock; a stored 0 is
 * read back as 10.
 */
using System.Configuration;
using System.Linq;

namespace ZalviRo.TabularData.OrmCache.Config
{
    public class LockSettings : ConfigurationElement
    {
        public LockSettings()
            : base()
        {
        }

        [ConfigurationProperty("CreateEntryLockRetry")]
        public int CreateEntryLockRetry
        {
            get
            {
                int i = (int)this["CreateEntryLockRetry"];

                // The setter runs with 0 before i becomes 10, so the stored value stays 0 while
                // callers get 10.
                if (i == 0) // 0 is not accepted from the ConfigurationProperty stand point
                {
                    this.CreateEntryLockRetry = i;
                    i = 10;
                }

                return i;
            }
            set { this["CreateEntryLockRetry"] = value; }
        }
    }
}
