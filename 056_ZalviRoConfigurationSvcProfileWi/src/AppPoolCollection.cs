/*
 * Holds the "appPool" child elements of a configuration section as AppPoolElement objects keyed by
 * their Name. It offers typed access by index or name, plus add, remove and clear. Because
 * ThrowOnDuplicate is true, adding a second element with an existing name throws instead of
 * replacing the first.
 */
namespace ZalviRo.Configuration.SvcProfileWizard
{
    using System.Configuration;

    internal class AppPoolCollection : ConfigurationElementCollection
    {
        public AppPoolCollection()
        {
        }

        public override ConfigurationElementCollectionType CollectionType
        {
            get
            {
                // BasicMap means each child is written under ElementName rather than as add,
                // remove or clear directives.
                return ConfigurationElementCollectionType.BasicMap;
            }
        }

        protected override string ElementName
        {
            get
            {
                return "appPool";
            }
        }

        protected override ConfigurationElement CreateNewElement()
        {
            return new AppPoolElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is Name, so lookup, removal by name and duplicate detection all compare
            // names.
            return ((AppPoolElement)element).Name;
        }

        public AppPoolElement this[int index]
        {
            get { return (AppPoolElement)BaseGet(index); }
            set
            {
                // Removes any element at that index before inserting, so the new element takes its
                // place rather than pushing it along.
                if (BaseGet(index) != null)
                {
                    BaseRemoveAt(index);
                }

                BaseAdd(index, value);
            }
        }

        new public AppPoolElement this[string Name]
        {
            get { return (AppPoolElement)BaseGet(Name); }
        }

        public int IndexOf(AppPoolElement appPool)
        {
            return BaseIndexOf(appPool);
        }

        public void Add(AppPoolElement appPool)
        {
            BaseAdd(appPool);
        }

        public void Remove(AppPoolElement appPool)
        {
            // Checks membership first, so removing an element that is not in the collection does
            // nothing, and then removes it by its Name key.
            if (IndexOf(appPool) >= 0)
            {
                BaseRemove(appPool.Name);
            }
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
            get { return true; }
        }
    }
}
