using System.Collections.Generic;

namespace ZalviRo.TabularData.Config
{
    /// <summary>
    /// Defines the configurable properties of a data source.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// Loads the configuration properties using for example a standard configuration manager (Windows app.config).
        /// </summary>
        void Load();

        /// <summary>
        /// Stores the configuration properties or save them to a remote location. Well ... or not (example not connected instance)
        /// </summary>
        void Save();

        /// <summary>
        /// By default the values are copied, so later changes to the map do not reach the
        /// configuration.
        /// </summary>
        void SetValues(IDictionary<string, object> map, bool clone = true);
        /// <summary>
        /// Sets the relevant parameters. These are the ones ToString(relevantParametersOnly: true)
        /// writes, so they become part of the cache keys.
        /// </summary>
        void SetRelevantParameters(HashSet<string> relevantParametersName, bool clone = true);
        System.Collections.Generic.ISet<string> RelevantParameters { get; }
        /// <summary>
        /// Sets which parameters are read-only.
        /// </summary>
        void SetReadOnlyParameters(HashSet<string> readOnlyParametersName, bool clone = true);
        System.Collections.Generic.ISet<string> ReadOnlyParameters { get; }
        void Set(string key, string value);
        void Set(string key, int value);
        void Set(string key, bool value);
        /// <summary>
        /// Each Get returns the given default when the key is not set.
        /// </summary>
        string Get(string key, string defaultValue);
        int Get(string key, int defaultValue);
        bool Get(string key, bool defaultValue);
        
        T Clone<T>() where T : IConfiguration, new();

        /// <summary>
        /// With relevantParametersOnly set, only the relevant parameters are included. That output
        /// goes into cache keys.
        /// </summary>
        string ToString(bool relevantParametersOnly = false);
    }
}
