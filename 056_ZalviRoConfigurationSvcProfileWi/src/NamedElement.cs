using System.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// One item by its name, with the text shown for it.
    /// </summary>
    class NamedElement : ConfigurationElement
    {
        [ConfigurationProperty("name", IsRequired = true, IsKey = true, DefaultValue = "")]
        public string Name
        {
            get
            {
                return (string)this["name"];
            }
            set
            {
                this["name"] = value;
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
