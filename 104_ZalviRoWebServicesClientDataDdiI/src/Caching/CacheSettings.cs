using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Misc;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using System;
using System.CodeDom.Compiler;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// this class is a helper to handle caching setting for one cache
    /// </summary>
    public class CacheSettings
    {
        /// <summary>
        /// frequency in seconds between two expiration calls
        /// </summary>
        private int expirationPollFrequencyInSeconds = 60;

        /// <summary>
        /// threshold for scarvenging algorithm
        /// </summary>
        private int maximumElementsInCacheBeforeScavenging = 25;

        /// <summary>
        /// number of element to remove from cache in case of scarvenging
        /// </summary>
        private int numberToRemoveWhenScavenging = 3;

        /// <summary>
        /// current expiration parameters, in seconds
        /// </summary>
        private object expirationParameters = "60";

        /// <summary>
        /// current mode for caching
        /// </summary>
        private OneMethodCachingPolicy.ModeEnum expirationMode = OneMethodCachingPolicy.ModeEnum.Default;

        /// <summary>
        /// constructor 
        /// default values
        /// </summary>
        public CacheSettings()
        {
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="omcp">method policy to initialize the new instance with</param>
        public CacheSettings(OneMethodCachingPolicy omcp)
        {
            // The culture is set for the copy and reset when the block ends.
            using (new SetResetCultureInfo())
            {
                this.expirationPollFrequencyInSeconds = omcp.ExpirationPollFrequencyInSeconds;
                this.maximumElementsInCacheBeforeScavenging = omcp.MaximumElementsInCacheBeforeScavenging;
                this.numberToRemoveWhenScavenging = omcp.NumberToRemoveWhenScavenging;
                this.expirationMode = omcp.Mode;
                this.expirationParameters = omcp.ExpirationParameters;
            }
        }
        
        /// <summary>
        /// property
        /// </summary>
        public int ExpirationPollFrequencyInSeconds
        {
            get
            {
                return expirationPollFrequencyInSeconds;
            }
            set
            {
                this.expirationPollFrequencyInSeconds = value;
            }
        }
        
        /// <summary>
        /// property
        /// </summary>
        public int MaximumElementsInCacheBeforeScavenging
        {
            get
            {
                return maximumElementsInCacheBeforeScavenging;
            }
            set
            {
                this.maximumElementsInCacheBeforeScavenging = value;
            }
        }
        
        /// <summary>
        /// property
        /// </summary>
        public int NumberToRemoveWhenScavenging
        {
            get
            {
                return numberToRemoveWhenScavenging;
            }
            set
            {
                this.numberToRemoveWhenScavenging = value;
            }
        }
        
        /// <summary>
        /// property
        /// </summary>
        public ICacheItemExpiration DefaultExpiration
        {
            get
            {
                ICacheItemExpiration returnValue;
                switch (expirationMode)
                {
                    // sliding decaching policy
                    case OneMethodCachingPolicy.ModeEnum.Sliding:
                        // Parameters are read as seconds with double.Parse; a non-numeric value
                        // throws when the property is read.
                        returnValue = new SlidingTime(TimeSpan.FromSeconds(double.Parse(expirationParameters.ToString())));
                        break;

                    // immediate decaching policy
                    case OneMethodCachingPolicy.ModeEnum.Immediate:
                        // Null means no expiration object is given to the cache.
                        returnValue = null;
                        break;

                    // no decaching policy
                    case OneMethodCachingPolicy.ModeEnum.Never:
                        returnValue = new NeverExpired();
                        break;

                    // absolute and default decaching policy
                    default:
                        // Absolute is the same value as Default in the enum, so both land here.
                        returnValue = new AbsoluteTime(TimeSpan.FromSeconds(double.Parse(expirationParameters.ToString())));
                        break;
                }
                return returnValue;
            }
        }
    }
}
