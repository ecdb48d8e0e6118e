/*
 * Holds the caching policy of one web method: an expiration mode, the expiration time in seconds,
 * the expiration poll frequency and the scavenging limits that CacheSettings copies when a cache
 * manager is built for that method. ToString writes these five values in a fixed order, and
 * FromString reads the same order back. OneServiceCachingPolicies uses this pair to store policies
 * as text under its "caching" keys.
 */
using ZalviRo.dordelix.Misc;
using System;
using System.CodeDom.Compiler;
using System.Linq;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// caching policy for one method, built from or written to a string
    /// </summary>
    public class OneMethodCachingPolicy : IOneMethodCachingPolicy, ICloneable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public OneMethodCachingPolicy()
        {
            // These defaults match those of a CacheSettings built with no policy, so a method
            // without a stored policy behaves the same either way.
            this.ExpirationParameters = 60;
            this.ExpirationPollFrequencyInSeconds = 60;
            this.MaximumElementsInCacheBeforeScavenging = 25;
            this.NumberToRemoveWhenScavenging = 3;
            Mode = OneMethodCachingPolicy.ModeEnum.Default;
        }

        /// <summary>
        /// build an instance from configstring
        /// </summary>
        /// <param name="s">configString</param>
        /// <returns></returns>
        public static OneMethodCachingPolicy FromString(string s)
        {
            OneMethodCachingPolicy returnValue = new OneMethodCachingPolicy();
            // Fields may be separated by ',' or ';'. Split always returns at least one element, so
            // the mode is always read, even from an empty string.
            string[] array = s.Split(new char[] { ',', ';' });
            int n = array.Count<string>();
            // Every field after the mode is optional. For example, a two-field text sets the mode
            // and an expiration of, say, 30 seconds, and keeps 60, 25 and 3 from the constructor.
            if (n > 0) returnValue.Mode = (OneMethodCachingPolicy.ModeEnum)Converter.ChangeObjectType(typeof(OneMethodCachingPolicy.ModeEnum), array[0]);
            // int.Parse throws on a non-numeric field, so one bad field makes the whole policy
            // fail to load.
            if (n > 1) returnValue.ExpirationParameters = int.Parse(array[1]);
            if (n > 2) returnValue.ExpirationPollFrequencyInSeconds = int.Parse(array[2]);
            if (n > 3) returnValue.MaximumElementsInCacheBeforeScavenging = int.Parse(array[3]);
            if (n > 4) returnValue.NumberToRemoveWhenScavenging = int.Parse(array[4]);
            return returnValue;
        }

        /// <summary>
        /// override Object.ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The mode value 0 has two names, Default and Absolute, so it may be written as either
            // one. Both are read back as 0 and give the same absolute expiration.
            return string.Format("{0};{1};{2};{3};{4}", Mode, ExpirationParameters, ExpirationPollFrequencyInSeconds, MaximumElementsInCacheBeforeScavenging, NumberToRemoveWhenScavenging);
        }
        
        /// <summary>
        /// property
        /// </summary>
        public object ExpirationParameters { get; set; }
        
        /// <summary>
        /// property
        /// </summary>
        public int ExpirationPollFrequencyInSeconds { get; set; }
        
        /// <summary>
        /// property
        /// </summary>
        public int MaximumElementsInCacheBeforeScavenging { get; set; }
        
        /// <summary>
        /// property
        /// </summary>
        public int NumberToRemoveWhenScavenging { get; set; }
        
        /// <summary>
        /// property
        /// </summary>
        public OneMethodCachingPolicy.ModeEnum Mode { get; set; }
        
        /// <summary>
        /// possible modes
        /// default and absolute are the same
        /// </summary>
        public enum ModeEnum { Default = 0, Absolute = 0, Sliding = 1, Immediate = 2, Never = 3 }
        
        /// <summary>
        /// clone this instance
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            OneMethodCachingPolicy o = new OneMethodCachingPolicy();
            o.ExpirationParameters = this.ExpirationParameters;
            o.ExpirationPollFrequencyInSeconds = this.ExpirationPollFrequencyInSeconds;
            o.MaximumElementsInCacheBeforeScavenging = this.MaximumElementsInCacheBeforeScavenging;
            o.NumberToRemoveWhenScavenging = this.NumberToRemoveWhenScavenging;
            o.Mode = this.Mode;
            return o;
        }
    }
}
