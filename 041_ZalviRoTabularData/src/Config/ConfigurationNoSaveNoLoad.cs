/*
 * Configuration whose Load and Save do nothing, so its values live only in memory.
 */
namespace ZalviRo.TabularData.Config
{
    class ConfigurationNoSaveNoLoad : ConfigurationBase
    {
        public override void Load()
        {

        }

        public override void Save()
        {

        }

        
        public override string ToString()
        {
            return base.ToString();
        }




    }
}
