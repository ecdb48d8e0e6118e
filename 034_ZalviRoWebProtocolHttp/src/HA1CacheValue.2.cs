/*
 * Holds one cached HA1 string, read and written under a lock on the instance, plus an optional
 * expiry date.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using ZalviRo.Core.Collections.Generic;

    public class HA1CacheValue : ICacheExpiration
    {
        private string ha1;

        public DateTime? ExpireDate { get; set; }

        public string HA1
        {
            get
            {
                lock (this)
                {
                    string res = ha1;
                    return res;
                }
            }

            set
            {
                lock (this)
                {
                    ha1 = value;
                }
            }
        }

        public bool HasExpired()
        {
            DateTime now = DateTime.Now;
            if (this.ExpireDate.HasValue)
            {
                // With no expiry the entry never expires; with one set, it counts as expired from
                // that exact moment, equality included.
                return this.ExpireDate.Value <= now;
            }
            else
            {
                return false;
            }
        }
    }
}
