/*
 * Holds the application settings, a dictionary of per-host SAP settings plus a global log
 * directory, and writes them to or reads them from an XML file next to the executing assembly
 * using XmlSerializer.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;

namespace DradaVia
{
    public class Config 
    {

        public SapHostsConfig SapHostsConfig { get; set; }

        public string LogDir { get; set; }

        /// <summary>
        /// A new Config holds one host entry keyed "default" with OneSapHostConfig defaults; Form1
        /// saves exactly this as a template when Ctrl is held.
        /// </summary>
        public Config()
        {
            SapHostsConfig = new SapHostsConfig();
            SapHostsConfig.Add("default", new OneSapHostConfig());

            LogDir = String.Empty;
        }

        public void Save(string filePath)
        {
            XmlSerializer _xmlSerializer = new XmlSerializer(typeof(Config));
            using (TextWriter _textWriter = new StreamWriter(filePath))
            {
                _xmlSerializer.Serialize(_textWriter, this);
            }
        }

        public static Config Load(string filePath)
        {
            XmlSerializer _xmlSerializer = new XmlSerializer(typeof(Config));
            Config _appSettings;
            // No catch here: a missing file or XML that does not fit the Config shape throws to
            // the caller.
            using (TextReader _textReader = new StreamReader(filePath))
            {
                _appSettings = (Config)_xmlSerializer.Deserialize(_textReader);
            }
            return _appSettings;
        }

        public static string GetDefaultConfigFilePath()
        {
            return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "DradaVia.xml");
        }

    }
}
