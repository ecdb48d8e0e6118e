/*
 * Holds a web-menu data-interface configuration. On top of whatever the base class reads and
 * writes, it stores one extra value, the menu file path, under the key MenuFile in a section named
 * after the configuration in ddiWebMenu.ini. ReadConfig and WriteConfig run the base step first
 * and then handle MenuFile, and Clone copies the base properties and MenuFile into a new instance.
 */
using System;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi
{
    public class Config : Config<ReadWriteConfigWithIni>, ICloneable
    {
        public const string INI = "ddiWebMenu.ini";

        public const string GeneralSection = "General";

        public String MenuFile { get; set; }

        /// <summary>
        /// MenuFile starts as an empty string, so it is not null before any read.
        /// </summary>
        public Config()
        {
            MenuFile = String.Empty;
        }

        public Config(String configurationName)
            : base(configurationName)
        {
        }

        public override void ReadConfig(String configurationName)
        {
            base.ReadConfig(configurationName);
            IReadWriteConfig irwc = new ReadWriteConfigWithIni(INI);
            // If the key is absent from the section, the value is the empty default.
            MenuFile = irwc.GetProfileString(configurationName, "MenuFile", String.Empty);
        }

        public override void WriteConfig(String configurationName)
        {
            base.WriteConfig(configurationName);
            IReadWriteConfig irwc = new ReadWriteConfigWithIni(INI);
            irwc.WriteProfileString(configurationName, "MenuFile", MenuFile);
        }

        protected override String getIniFileName()
        {
            return INI;
        }

        public object Clone()
        {
            Config nd = new Config();
            base.CopyProperties(nd);
            nd.MenuFile = MenuFile;
            return nd;
        }

    }
}
