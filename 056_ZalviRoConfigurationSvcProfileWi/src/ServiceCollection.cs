/*
 * Maps the repeated "service" child elements of a configuration section to ServiceElement objects
 * keyed by name. It offers typed lookup by index and by name, plus add, remove and clear helpers
 * that pass straight to the base collection's protected methods.
 */
using System.Configuration;

namespace ZalviRo.Configuration.SvcProfileWizard
{
    class ServiceCollection : ConfigurationElementCollection
    {
        public ServiceCollection() : base()
        {
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means the elements appear directly as "service" entries in the file,
                // with no add, remove or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "service";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new ServiceElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the required name attribute, so two services with the same name collide,
            // and ThrowOnDuplicate below makes that an error.
            return ((ServiceElement)element).Name;
        }

        public new ServiceElement this[int index]
        {
            get
            {
                return (ServiceElement)BaseGet(index);
            }
            set
            {
                // Replaces the element at this position: the old one is removed first so that the
                // new one takes its place.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);
                BaseAdd(index, value);
            }
        }

        new public ServiceElement this[string Name]
        {
            get
            {
                return (ServiceElement)BaseGet(Name);
            }
        }
        public int IndexOf(ServiceElement service)
        {
            return BaseIndexOf(service);
        }

        public void Add(ServiceElement service)
        {
            BaseAdd(service);
        }
        public void Remove(ServiceElement service)
        {
            // Removes by key only when this exact element is found in the collection.
            if (IndexOf(service) >= 0)
                BaseRemove(service.Name);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public void Remove(string name)
        {
            BaseRemove(name);
        }

        public void Clear()
        {
            BaseClear();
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
