/*
 * Holds one cached login status, read and written under a lock on the instance, with an optional
 * expiry.
 */
namespace ZalviRo.Web.Protocol.Http
{
    using System;
    using ZalviRo.Core.Collections.Generic;

    public class LoginCacheValue: ICacheExpiration
    {
        private ValidateLoginStatusEnum status;

        public DateTime? ExpireDate { get; set; }
        public ValidateLoginStatusEnum Status
        {
            get
            {
                lock (this)
                {
                    ValidateLoginStatusEnum res = status;
                    return res;
                }
            }

            set
            {
                lock (this)
                {
                    status = value;
                }
            }
        }

        public bool HasExpired()
        {
            DateTime now = DateTime.Now;
            if (this.ExpireDate.HasValue)
            {
                // With no expiry the status is kept for good; otherwise it expires once the
                // current time reaches ExpireDate, equality included.
                return this.ExpireDate.Value <= now;
            }
            else
            {
                return false;
            }
        }
    }
}
