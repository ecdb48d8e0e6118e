using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.Collections;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;


namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// caching policies for a specific service
    /// </summary>
    public class OneServiceCachingPolicies : Dictionary<string, OneMethodCachingPolicy>, System.ICloneable
    {
        /// <summary>
        /// constructor
        /// </summary>
        public OneServiceCachingPolicies()
        {
            DefaultCachingPolicy = new OneMethodCachingPolicy();
        }

        /// <summary>
        /// update default end specific policies from a configuration file
        /// </summary>
        /// <param name="ini">configuration</param>
        /// <param name="configurationName">configuration key name</param>
        public void UpdateFromIni(IReadWriteConfig ini, string configurationName)
        {
            // default caching policy
            updateDefaultCachingPolicy(ini, configurationName);

            // method based caching policies
            updateCachingPolicies(ini, configurationName);
        }

        /// <summary>
        /// write policies to a configuration file
        /// </summary>
        /// <param name="ini">configuration file</param>
        /// <param name="configurationName">type configuration(or key)name</param>
        public void WriteToIni(IReadWriteConfig ini, string configurationName)
        {
            // default caching policy
            writeDefaultCachingPolicy(ini, configurationName);

            // method based caching policies
            writeCachingPolicies(ini, configurationName);
        }

        /// <summary>
        /// update default caching policy from configuration
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="configurationName"></param>
        private void updateDefaultCachingPolicy(IReadWriteConfig ini, string configurationName)
        {
            string s = ini.GetProfileString(configurationName, "caching", "");
            // An empty or missing key gives a default policy.
            if ("" == s)
                DefaultCachingPolicy = new OneMethodCachingPolicy();
            else
                DefaultCachingPolicy = OneMethodCachingPolicy.FromString(s);
        }

        /// <summary>
        /// update specific caching policy from configuration
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="configurationName"></param>
        private void updateCachingPolicies(IReadWriteConfig ini, string configurationName)
        {
            // clear current cache managers and caching settings collections
            Clear();

            // update these collections
            string[] keys = ini.ReadSection(configurationName);
            // The prefix is matched without regard to case; the method name is the text after the
            // first slash.
            var methods = keys.Where(e => e.ToLower().StartsWith("caching/")).Select(e => e.Split('/')[1]);
            foreach (string s in methods)
            {
                string policyText = ini.GetProfileString(configurationName, "caching/" + s, "");
                var op = OneMethodCachingPolicy.FromString(policyText);
                // A later key for the same method name replaces the earlier one.
                this[s] = op;
            }
        }

        /// <summary>
        /// write default caching policy to configuration
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="configurationName"></param>
        private void writeDefaultCachingPolicy(IReadWriteConfig ini, string configurationName)
        {
            ini.WriteProfileString(configurationName, "caching", DefaultCachingPolicy.ToString());
        }

        /// <summary>
        /// write specific caching policy to configuration
        /// </summary>
        /// <param name="ini"></param>
        /// <param name="configurationName"></param>
        private void writeCachingPolicies(IReadWriteConfig ini, string configurationName)
        {
            // caching policies
            // delete all existing linesand then write what we have
            string[] keys = ini.ReadSection(configurationName);
            // Old method entries are removed first, so methods no longer in this dictionary
            // disappear from the configuration.
            var methods = keys.Where(e => e.ToLower().StartsWith("caching/")).Select(e => e.Split('/')[1]);
            foreach (string s in methods)
                ini.RemoveEntry(configurationName, "caching/" + s);
            foreach (var op in this)
                ini.WriteProfileString(configurationName, "caching/" + op.Key, op.Value.ToString());
        }

        /// <summary>
        /// property corresponding to "caching" key defaultValue
        /// </summary>
        public OneMethodCachingPolicy DefaultCachingPolicy { get; set; }

        /// <summary>
        /// clone this instance
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            OneServiceCachingPolicies x = new OneServiceCachingPolicies();
            // The default policy is cloned so the copy can change it without touching this
            // instance.
            x.DefaultCachingPolicy = (OneMethodCachingPolicy)this.DefaultCachingPolicy.Clone();
            MergeDictionaries.Merge<string, OneMethodCachingPolicy>(x, this);
            return x;
        }
    }
}
