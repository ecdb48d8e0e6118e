using System.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    /// <summary>
    /// DCOM servers read as &lt;server&gt; children (basic map), keyed by AppID.
    /// </summary>
    class DComCollection : ConfigurationElementCollection
    {
        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "server";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new DComElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((DComElement)element).Id;
        }

        protected override bool ThrowOnDuplicate
        {
            get
            {
                return true;
            }
        }
    }
}
