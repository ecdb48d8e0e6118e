using ZalviRo.MS.OData.Metadata;
using System;

namespace ZalviRo.MS.OData.Data.Caching
{
    /// <summary>
    /// Seconds, Minutes, Hours and Days name the unit used to work out an expiration date.
    /// </summary>
    public enum CachingBehaviorMode { NoCaching, NoExpiration, Minutes, Hours, Days, Seconds };

    public interface ICachingBehavior
    {
        bool ShouldCache(EntityRequestInfo info);
        /// <summary>
        /// Both arguments are optional, so callers may ask for an expiration with no request or
        /// start time.
        /// </summary>
        DateTime GetExpirationDate(EntityRequestInfo info = null, DateTime? from = null);
        Type GetType();
        string GetConfiguration();
        string ToString();
    }
}
