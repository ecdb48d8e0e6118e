using System;
using System.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// One DCOM server, by its AppID, with the text shown for it.
    /// </summary>
    class DComElement : ConfigurationElement
    {
        [ConfigurationProperty("id", IsRequired = true, IsKey = true)]
        public Guid Id
        {
            get
            {
                return (Guid)this["id"];
            }
            set
            {
                this["id"] = value;
            }
        }

        [ConfigurationProperty("display", IsRequired = true, DefaultValue = "")]
        public string Display
        {
            get
            {
                return (string)this["display"];
            }
            set
            {
                this["display"] = value;
            }
        }
    }
}
