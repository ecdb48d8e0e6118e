/*
 * Stores configuration parameters as keys in one section of an INI file. Load clears the in-memory
 * map and refills it with every key the section lists, each value read back as a string. Save
 * writes each map entry back except read-only parameters; it passes null for null values and
 * ToString otherwise. Clone copies the file path and section on top of the base class copy. NewIni
 * is virtual, so a subclass can supply its own Ini helper.
 */
using System;
using System.Linq;
using ZalviRo.Core.Win32;

namespace ZalviRo.TabularData.Config
{
    public class Configuration : ConfigurationBase, IConfiguration
    {
        /// <summary>
        /// Both the file and the section default to null.
        /// </summary>
        public Configuration()
            : this(null, null)
        {

        }

        public Configuration(string iniFile, string section)
        {
            _iniFile = iniFile;
            _section = section;
        }

        public override void Load()
        {
            // Clearing first means keys removed from the file also disappear from memory, and
            // values set only in code are dropped.
            _map.Clear();

            Ini ini = NewIni();
            string[] names = ini.ReadSection(_section, _iniFile);
            foreach (string name in names)
                _map[name] = ini.GetProfileString(_section, name, String.Empty, _iniFile);
        }

        public override void Save()
        {
            Ini ini = NewIni();
            foreach (var kvp in _map)
            {
                // Read-only keys are never written, so the file keeps whatever value it already
                // held for them.
                if (ReadOnlyParameters.Contains(kvp.Key))
                    continue;
                else if (kvp.Value == null)
                    ini.WriteProfileString(_section, kvp.Key, null, _iniFile);
                else
                    ini.WriteProfileString(_section, kvp.Key, kvp.Value.ToString(), _iniFile);
            }
        }

        public override T Clone<T>()
        {
            // The base copy handles the map and both name sets; the INI location is private to
            // this class and is copied separately here.
            T clone = base.Clone<T>();
            Configuration c = clone as Configuration;
            c._iniFile = this._iniFile;
            c._section = this._section;
            return clone;
        }

        protected virtual Ini NewIni()
        {
            return new Ini();
        }

        private string _iniFile;
        private string _section;

        public override string ToString()
        {
            return ToString(false);
        }

        public override string ToString(bool relevantParametersOnly)
        {
            return base.ToString(relevantParametersOnly);
        }
    }
}
