/*
 * Holds configuration parameters in a string-to-object map with typed getters and setters, plus
 * case-insensitive sets of relevant and read-only parameter names. Subclasses supply Load and
 * Save; this class manages only the in-memory state. Getters look up the key through InternalGet,
 * fall back to the given default, then convert: ints accept stored bools and text, and bools
 * accept stored ints and text. Clone creates a new T and copies the map and both name sets into it
 * through the public setters. ToString(bool) renders one key=value line per entry, optionally only
 * relevant keys, and requires every non-null value to override ToString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ZalviRo.Core.Reflection;

namespace ZalviRo.TabularData.Config
{
    public abstract class ConfigurationBase : IConfiguration
    {
        /// <summary>
        /// Every read returns a fresh clone of one shared empty instance, so callers cannot alter
        /// the shared one.
        /// </summary>
        public static IConfiguration EmptyConfigurationNoSaveNoLoad
        {
            get
            {
                return _emptyConfigurationNoSaveNoLoad.Clone<ConfigurationNoSaveNoLoad>();
            }
            
        }

        private static IConfiguration _emptyConfigurationNoSaveNoLoad = new ConfigurationNoSaveNoLoad();

        protected ConfigurationBase()
        {
        }


        /// <summary>
        /// The map uses the default comparer, so key lookups here are case-sensitive, unlike the
        /// two name sets.
        /// </summary>
        protected IDictionary<string, object> _map = new Dictionary<string, object>();

        public abstract void Load();
        public abstract void Save();

        /// <summary>
        /// With replace false, an existing key is left alone and false is returned. For example,
        /// after "a"=1, calling SetParameterValue("a", 2, false) keeps 1.
        /// </summary>
        public bool SetParameterValue(string name, object value, bool replace = true)
        {
            if (replace || !_map.ContainsKey(name))
            {
                _map[name] = value;
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Copies the given map into a new underlying map, unless clone is set to false.
        /// </summary>
        /// <param name="map"></param>
        public void SetValues(IDictionary<string, object> map, bool clone = true)
        {
            // With clone false, the caller's dictionary becomes the live map, and later changes on
            // either side are seen by both.
            if (clone)
            {
                Dictionary<string, object> clonedMap = new Dictionary<string, object>(map);
                _map = clonedMap;
            }
            else
                _map = map;
        }

        /// <summary>
        /// Uses an invariant-culture ignore-case comparer, so "Host" and "host" count as one name.
        /// </summary>
        private HashSet<string> _relevantParameters = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        public void SetRelevantParameters(HashSet<string> relevantParameters, bool clone = true)
        {
            if (clone)
            {
                // The copy is rebuilt with the ignore-case comparer, whatever comparer the
                // incoming set used.
                HashSet<string> cloned = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (string param in relevantParameters)
                    cloned.Add(param);
                _relevantParameters = cloned;
            }
            else
                _relevantParameters = relevantParameters;
        }
        /// <summary>
        /// Returns the live set, so a caller's additions change this instance.
        /// </summary>
        public ISet<string> RelevantParameters
        {
            get
            {
                return _relevantParameters;
            }
        }

        private HashSet<string> _readOnlyParameters = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        public void SetReadOnlyParameters(HashSet<string> readOnlyParameters, bool clone = true)
        {
            if (clone)
            {
                HashSet<string> cloned = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
                foreach (string param in readOnlyParameters)
                    cloned.Add(param);
                _readOnlyParameters = cloned;
            }
            else
                _readOnlyParameters = readOnlyParameters;
        }
        public ISet<string> ReadOnlyParameters
        {
            get
            {
                return _readOnlyParameters;
            }
        }



        /// <summary>
        /// The three Set overloads store the raw typed value; conversion happens only when Get
        /// reads it.
        /// </summary>
        public void Set(string key, string value)
        {
            _map[key] = value;
        }

        public void Set(string key, int value)
        {
            _map[key] = value;
        }

        public void Set(string key, bool value)
        {
            _map[key] = value;
        }

        /// <summary>
        /// Get a config value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="defaultValue"></param>
        /// <returns>the default value if the key is not found</returns>
        public string Get(string key, string defaultValue)
        {
            // A missing key yields defaultValue, but a key explicitly mapped to null yields null
            // rather than the default.
            object val = InternalGet(key, defaultValue);
            return val == null ? null : val.ToString();
        }

        /// <summary>
        /// Traced cases: stored true gives 1, stored "" gives 0, stored "42" gives 42, and stored
        /// null gives defaultValue. Any other non-numeric text makes Int32.Parse throw
        /// FormatException.
        /// </summary>
        public int Get(string key, int defaultValue)
        {
            object val = InternalGet(key, defaultValue);
            if (val == null)
                return defaultValue;
            if (val.GetType() == typeof(Boolean))
                return (val as bool?).Value ? 1 : 0;
            // An empty string parses as 0.
            string text = val.ToString();
            return text.Length == 0 ? 0 : Int32.Parse(text);
        }

        /// <summary>
        /// Stored int 0 gives false and any other int gives true. Other values go through
        /// Boolean.Parse, which accepts "True" or "false" in any case but throws on "1" or "".
        /// </summary>
        public bool Get(string key, bool defaultValue)
        {
            object val = InternalGet(key, defaultValue);
            if (val == null)
                return defaultValue;
            if (val.GetType() == typeof(Int32))
                return (val as int?).Value == 0 ? false : true;
            return Boolean.Parse(val.ToString());
        }

        /// <summary>
        /// The copy shares no collections with the source, but the stored values themselves are
        /// shared by reference.
        /// </summary>
        public virtual T Clone<T>()
            where T : IConfiguration, new()
        {
            T clone = new T();
            clone.SetValues(_map, true);
            clone.SetRelevantParameters(_relevantParameters, true);
            clone.SetReadOnlyParameters(_readOnlyParameters, true);

            return clone;
        }

        public virtual string ToString(bool relevantParametersOnly)
        {
            StringBuilder stringBuilder = new StringBuilder();

            foreach (KeyValuePair<string, object> kvp in _map)
            {
                // The relevant-set check ignores case, even though the map keys themselves are
                // case-sensitive.
                if (relevantParametersOnly && !_relevantParameters.Contains(kvp.Key))
                    continue;
                stringBuilder.Append(kvp.Key);
                stringBuilder.Append("=");
                object value = kvp.Value;
                if (value == null)
                    stringBuilder.Append("<null>");
                else
                {
                    // A value whose type lacks its own ToString aborts the whole rendering with an
                    // exception, instead of writing a type name.
                    if (!value.IsToStringOverriden(true))
                    {
                        string message = "The value for key [" + kvp.Key + "] of type [" + value.GetType().FullName + "] does not override the ToString() method (note that the ToString() implementation MUST return a unique value for the class and/or the properties contained by the class).";
                        throw new Exception(message);
                    }
                    stringBuilder.Append(value.ToString());
                }
                stringBuilder.Append(Environment.NewLine);
            }

            return stringBuilder.ToString();
        }



        private object InternalGet(string key, object defaultValue)
        {
            object value;
            if (!_map.TryGetValue(key, out value))
                value = defaultValue;
            return value;
        }

        public override string ToString()
        {
            return ToString(false);
        }


    }
}
