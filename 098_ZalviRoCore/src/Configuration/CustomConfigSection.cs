using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace ZalviRo.Core.Configuration
{
    /// <summary>
    /// Configuration section stored in a config file of its own, under the name of its type T. SetType
    /// registers the section (configSections) with T's type, Open reads it, and a section whose
    /// ShouldSave says so is written back.
    /// </summary>
    public abstract class CustomConfigSection<T> : ConfigurationSection where T : CustomConfigSection<T>, new()
    {
        public static string SectionName => typeof(T).Name;

        /// <summary>
        /// The file the section was read from.
        /// </summary>
        public string ConfigFilePath => CurrentConfiguration == null ? null : CurrentConfiguration.FilePath;

        /// <summary>
        /// Tells whether Open must write the section back (for instance once a clear-text password
        /// has been encrypted).
        /// </summary>
        protected virtual bool ShouldSave()
        {
            return false;
        }

        /// <summary>
        /// Writes into configPath's configSections that the section (sectionName, by default T's
        /// name) is read by T, so that a file written by another build of T loads in this one.
        /// </summary>
        public static void SetType(string configPath, string sectionName = null)
        {
            sectionName = sectionName ?? SectionName;
            var doc = File.Exists(configPath) ? XDocument.Load(configPath) : new XDocument(new XElement("configuration"));
            var sections = doc.Root.Element("configSections");
            if (sections == null)
            {
                sections = new XElement("configSections");
                doc.Root.AddFirst(sections);
            }
            var section = sections.Elements("section").FirstOrDefault(e => (string)e.Attribute("name") == sectionName);
            if (section == null)
            {
                section = new XElement("section", new XAttribute("name", sectionName));
                sections.Add(section);
            }
            var type = typeof(T).AssemblyQualifiedName;
            if ((string)section.Attribute("type") != type)
            {
                section.SetAttributeValue("type", type);
                doc.Save(configPath);
            }
        }

        /// <summary>
        /// Writes the section back to the file it was read from.
        /// </summary>
        public void Save()
        {
            CurrentConfiguration.Save(ConfigurationSaveMode.Modified);
        }

        /// <summary>
        /// Reads the section from configPath; when it is absent, a new section with its defaults is
        /// added (and the file written) if createIfNotPresent, else null is returned.
        /// </summary>
        public static T Open(string configPath, bool createIfNotPresent = true, bool saveIfNeeded = true)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = configPath };
            var config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            return Open(config, createIfNotPresent, saveIfNeeded);
        }

        private static T Open(System.Configuration.Configuration config, bool createIfNotPresent, bool saveIfNeeded)
        {
            var section = config.GetSection(SectionName) as T;
            if (section == null)
            {
                if (!createIfNotPresent)
                {
                    return null;
                }
                section = new T();
                config.Sections.Add(SectionName, section);
                config.Save(ConfigurationSaveMode.Modified);
            }
            else if (saveIfNeeded && section.ShouldSave())
            {
                config.Save(ConfigurationSaveMode.Modified);
            }
            return section;
        }

        /// <summary>
        /// Reads the section from configPath when that file holds it; otherwise the section with its
        /// defaults, leaving the file alone.
        /// </summary>
        public static T Open2(string configPath)
        {
            T section = null;
            if (!string.IsNullOrEmpty(configPath) && File.Exists(configPath))
            {
                section = Open(configPath, false, true);
            }
            return section ?? new T();
        }

        /// <summary>
        /// Reads the section from the running program's config file, else from the config file of
        /// the given assembly (Assembly.dll.config).
        /// </summary>
        public static T OpenExeOrExecutingAssembly(Assembly assembly, bool createIfNotPresent)
        {
            var section = Open(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None), false, true);
            if (section == null && assembly != null && !string.IsNullOrEmpty(assembly.Location))
            {
                var path = assembly.Location + ".config";
                if (File.Exists(path))
                {
                    SetType(path);
                }
                section = Open(path, createIfNotPresent, true);
            }
            return section ?? new T();
        }
    }
}
