using System.Configuration;
using System.Linq;

namespace ZalviRo.TabularData.OrmCache.Config
{
    public class CleanupSettings : ConfigurationElement
    {
        public CleanupSettings()
            : base()
        {
        }

        [ConfigurationProperty("IntervalInMinutes")]
        public int IntervalInMinutes
        {
            get { return ((int)(this["IntervalInMinutes"])); }
            set { this["IntervalInMinutes"] = value; }
        }

        [ConfigurationProperty("CleanupLockRetry")]
        public int CleanupLockRetry
        {
            get
            {
                int i = (int)this["CleanupLockRetry"];

                // When the value is 0, the getter stores 1 through the setter if the element is writable and returns 1,
                // so callers never see a retry count of 0.
                if (i == 0) // 0 is not accepted from the ConfigurationProperty stand point
                {
                    i = 1;
                    if (!this.IsReadOnly())
                        this.CleanupLockRetry = i;
                }

                return i;
            }
            set { this["CleanupLockRetry"] = value; }
        }
    }
}
