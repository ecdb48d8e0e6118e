using System;
using System.Web;
using System.Web.SessionState;
using ZalviRo.Core.Collections.Generic;

namespace DVWEB
{
    public class SessionsCacheValue : ICacheExpiration
    {
        private ICacheExpiration iCacheExpiration;

        /// <summary>
        /// Gets the session.
        /// </summary>
        public HttpSessionState Session { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionsCacheValue"/> class.
        /// </summary>
        /// <param name="s">The s.</param>
        public SessionsCacheValue(HttpSessionState s)
        {
            Session = s;

            // Out-of-process entries expire after the session timeout, while in-process ones never
            // expire by time and must be removed.
            if (Global.NotInProcessSession)
            {
                iCacheExpiration = new ExpiresWithTimeoutInMinutes(Global.SessionTimeoutInMinutes);
            }
            else
            {
                iCacheExpiration = new ExpiresManually();
            }
        }

        /// <summary>
        /// Determines whether this instance has expired.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance has expired; otherwise, <c>false</c>.
        /// </returns>
        public bool HasExpired()
        {
            return iCacheExpiration.HasExpired();
        }

        /// <summary>
        /// ExpiresManually.
        /// </summary>
        public class ExpiresManually : ICacheExpiration
        {
            /// <summary>
            /// Determines whether this instance has expired.
            /// </summary>
            /// <returns>
            /// 	<c>true</c> if this instance has expired; otherwise, <c>false</c>.
            /// </returns>
            public bool HasExpired()
            {
                // Never expires by itself; only an explicit removal drops the entry.
                return false;
            }
        }

        /// <summary>
        /// Expirations cache value in time.
        /// </summary>
        public class ExpiresWithTimeoutInMinutes : ICacheExpiration
        {
            /// <summary>
            /// expirationDate
            /// </summary>
            private DateTime expirationDate;

            /// <summary>
            /// Initializes a new instance of the <see cref="ExpiresWithTimeoutInMinutes"/> class.
            /// </summary>
            /// <param name="timeoutInMinutes">The timeout in minutes.</param>
            public ExpiresWithTimeoutInMinutes(int timeoutInMinutes)
            {
                // The deadline is fixed when the entry is built and is not extended by later
                // access: created at t with 20 minutes, it expires at t + 20 minutes.
                expirationDate = DateTime.Now.AddMinutes(timeoutInMinutes);
            }

            /// <summary>
            /// Determines whether this instance has expired.
            /// </summary>
            /// <returns>
            /// 	<c>true</c> if this instance has expired; otherwise, <c>false</c>.
            /// </returns>
            public bool HasExpired()
            {
                // Because of >=, the entry already counts as expired at the exact deadline.
                return DateTime.Now >= expirationDate;
            }
        }
    }
}
