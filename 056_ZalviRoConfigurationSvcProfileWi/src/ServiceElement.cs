/*
 * Describes one configured service: its key name, a display text, a start order and whether it may
 * only be restarted. These values are read and written through the configuration property bag, and
 * a separate installed flag is kept only at run time.
 */
using System.Configuration;
using ZalviRo.Configuration.SvcProfileWizard.Properties;
using ZalviRo.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    class ServiceElement : ConfigurationElement
    {
        public ServiceElement() : base()
        {
            // Installed is not a configuration property, so it is never read from or written to
            // the file. It starts true for each new element, and only code in this assembly can
            // change it.
            Installed = true;
        }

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

        [ConfigurationProperty("startOrder", IsRequired = true, DefaultValue = 0)]
        public int StartOrder
        {
            get
            {
                return (int)this["startOrder"];
            }
            set
            {
                this["startOrder"] = value;
            }
        }

        [ConfigurationProperty("restartOnly", IsRequired = false, DefaultValue = false)]
        public bool RestartOnly
        {
            get
            {
                return (bool)this["restartOnly"];
            }
            set
            {
                this["restartOnly"] = value;
            }
        }

        public bool Installed { get; internal set; }
    }
}
