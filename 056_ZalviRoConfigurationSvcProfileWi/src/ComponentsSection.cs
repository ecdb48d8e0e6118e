using System.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// The "components" section of the wizard's config file: the product's services, DCOM servers,
    /// IIS application pools and databases whose account the wizard sets.
    /// </summary>
    class ComponentsSection : ConfigurationSection
    {
        [ConfigurationProperty("services", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(ServiceCollection), AddItemName = "service")]
        public ServiceCollection Services
        {
            get
            {
                return (ServiceCollection)base["services"];
            }
        }

        [ConfigurationProperty("dcom", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(DComCollection), AddItemName = "server")]
        public DComCollection DCom
        {
            get
            {
                return (DComCollection)base["dcom"];
            }
        }

        [ConfigurationProperty("applicationPools", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(AppPoolCollection), AddItemName = "appPool")]
        public AppPoolCollection ApplicationPools
        {
            get
            {
                return (AppPoolCollection)base["applicationPools"];
            }
        }

        [ConfigurationProperty("databases", IsDefaultCollection = false)]
        [ConfigurationCollection(typeof(DatabaseCollection), AddItemName = "database")]
        public DatabaseCollection Databases
        {
            get
            {
                return (DatabaseCollection)base["databases"];
            }
        }
    }
}
