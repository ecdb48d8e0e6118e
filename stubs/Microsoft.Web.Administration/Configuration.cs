// Stand-in for Microsoft.Web.Administration's configuration classes (see ServerManager.cs): a section is
// the element at its path in a config file, or in its <location path="site/app"> when a location is
// given; it must be declared in the configSections of applicationHost.config (administration.config for
// the administration configuration), else GetSection throws as IIS does. An attribute not set at a
// location reads the value set for the whole server. Collections are the <add> children of an element.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public class Configuration
    {
        private readonly ServerManager _manager;
        private readonly string _path;
        private readonly string _declarationsPath;

        internal Configuration(ServerManager manager, string path, string declarationsPath)
        {
            _manager = manager;
            _path = path;
            _declarationsPath = declarationsPath;
        }

        public ConfigurationSection GetSection(string sectionPath)
        {
            return GetSection(sectionPath, null);
        }

        public ConfigurationSection GetSection(string sectionPath, string locationPath)
        {
            string[] names = sectionPath.Split('/');
            if (_declarationsPath != null)
            {
                XmlNode declaration = _manager.Document(_declarationsPath, true).DocumentElement.SelectSingleNode("configSections");
                for (int i = 0; declaration != null && i < names.Length; i++)
                    declaration = declaration.SelectSingleNode((i < names.Length - 1 ? "sectionGroup" : "section") + "[@name='" + names[i] + "']");
                if (declaration == null)
                    throw new COMException(string.Format("Filename: {0}\r\nError: The configuration section '{1}' cannot be read because it is missing a section declaration", _declarationsPath, sectionPath));
            }

            XmlDocument doc = _manager.Document(_path, _declarationsPath != null);
            XmlElement global = Walk(doc.DocumentElement, names);
            XmlElement element = global;
            if (!string.IsNullOrEmpty(locationPath))
            {
                XmlElement location = doc.DocumentElement.SelectNodes("location").Cast<XmlElement>()
                    .FirstOrDefault(l => string.Equals(l.GetAttribute("path"), locationPath, StringComparison.OrdinalIgnoreCase));
                if (location == null)
                {
                    location = (XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement("location"));
                    location.SetAttribute("path", locationPath);
                }
                element = Walk(location, names);
            }
            return new ConfigurationSection(_manager, sectionPath, element, element == global ? null : global);
        }

        private static XmlElement Walk(XmlElement element, string[] names)
        {
            foreach (string name in names)
            {
                XmlElement child = element[name];
                if (child == null)
                    child = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
                element = child;
            }
            return element;
        }
    }

    public class ConfigurationElement
    {
        private readonly ServerManager _manager;
        internal readonly XmlElement Element;
        /// <summary>The same element at server level, read for what a location does not set.</summary>
        internal readonly XmlElement Inherited;

        internal ConfigurationElement(ServerManager manager, XmlElement element, XmlElement inherited)
        {
            _manager = manager;
            Element = element;
            Inherited = inherited;
        }

        public object this[string attributeName]
        {
            get { return GetAttributeValue(attributeName); }
            set { SetAttributeValue(attributeName, value); }
        }

        public object GetAttributeValue(string attributeName)
        {
            if (Element.HasAttribute(attributeName))
                return Element.GetAttribute(attributeName);
            if (Inherited != null && Inherited.HasAttribute(attributeName))
                return Inherited.GetAttribute(attributeName);
            return null;
        }

        /// <summary>Booleans are written as true/false, as in IIS files.</summary>
        public void SetAttributeValue(string attributeName, object value)
        {
            Element.SetAttribute(attributeName, value is bool ? value.ToString().ToLowerInvariant() : Convert.ToString(value));
            Changed();
        }

        internal void Changed()
        {
            _manager.MarkDirty(Element.OwnerDocument);
        }

        public ConfigurationAttributeCollection Attributes
        {
            get { return new ConfigurationAttributeCollection(this); }
        }

        public ConfigurationChildElementCollection ChildElements
        {
            get { return new ConfigurationChildElementCollection(_manager, this); }
        }

        public ConfigurationElementCollection GetCollection()
        {
            return new ConfigurationElementCollection(_manager, Element, Inherited);
        }
    }

    public sealed class ConfigurationSection : ConfigurationElement
    {
        internal ConfigurationSection(ServerManager manager, string sectionPath, XmlElement element, XmlElement inherited)
            : base(manager, element, inherited)
        {
            SectionPath = sectionPath;
        }

        public string SectionPath { get; private set; }
    }

    public sealed class ConfigurationAttribute
    {
        private readonly ConfigurationElement _element;

        internal ConfigurationAttribute(ConfigurationElement element, string name)
        {
            _element = element;
            Name = name;
        }

        public string Name { get; private set; }

        public object Value
        {
            get { return _element.GetAttributeValue(Name); }
            set { _element.SetAttributeValue(Name, value); }
        }
    }

    public sealed class ConfigurationAttributeCollection
    {
        private readonly ConfigurationElement _element;

        internal ConfigurationAttributeCollection(ConfigurationElement element)
        {
            _element = element;
        }

        public ConfigurationAttribute this[string name]
        {
            get { return new ConfigurationAttribute(_element, name); }
        }
    }

    public sealed class ConfigurationChildElementCollection
    {
        private readonly ServerManager _manager;
        private readonly ConfigurationElement _parent;

        internal ConfigurationChildElementCollection(ServerManager manager, ConfigurationElement parent)
        {
            _manager = manager;
            _parent = parent;
        }

        /// <summary>The child element of that name (added to the file when first written).</summary>
        public ConfigurationElement this[string elementName]
        {
            get
            {
                XmlElement child = _parent.Element[elementName] ?? (XmlElement)_parent.Element.AppendChild(_parent.Element.OwnerDocument.CreateElement(elementName));
                return new ConfigurationElement(_manager, child, _parent.Inherited == null ? null : _parent.Inherited[elementName]);
            }
        }
    }

    /// <summary>
    /// The add children of an element. An element with no add or clear of its own shows the server-level
    /// items; Clear writes a clear so that the server-level items stop applying.
    /// </summary>
    public sealed class ConfigurationElementCollection : ConfigurationElement, IEnumerable<ConfigurationElement>
    {
        private readonly ServerManager _manager;

        internal ConfigurationElementCollection(ServerManager manager, XmlElement element, XmlElement inherited)
            : base(manager, element, inherited)
        {
            _manager = manager;
        }

        private List<ConfigurationElement> Items()
        {
            XmlElement source = Element;
            if (Inherited != null && Element.SelectSingleNode("add|clear") == null)
                source = Inherited;
            return source.SelectNodes("add").Cast<XmlElement>().Select(e => new ConfigurationElement(_manager, e, null)).ToList();
        }

        public int Count { get { return Items().Count; } }

        public ConfigurationElement this[int index] { get { return Items()[index]; } }

        public void Clear()
        {
            foreach (XmlNode node in Element.SelectNodes("add|clear|remove").Cast<XmlNode>().ToList())
                Element.RemoveChild(node);
            Element.AppendChild(Element.OwnerDocument.CreateElement("clear"));
            Changed();
        }

        public ConfigurationElement CreateElement(string elementTagName)
        {
            return new ConfigurationElement(_manager, Element.OwnerDocument.CreateElement(elementTagName), null);
        }

        public ConfigurationElement CreateElement()
        {
            return CreateElement("add");
        }

        public ConfigurationElement Add(ConfigurationElement element)
        {
            Element.AppendChild(element.Element);
            Changed();
            return element;
        }

        public IEnumerator<ConfigurationElement> GetEnumerator() { return Items().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
