// Stand-in for Microsoft.Web.Administration (the IIS 7+ administration API, shipped with IIS and not
// served as a package): ServerManager reads and writes an applicationHost-style XML file instead of the
// IIS configuration system. The file is named by the appSettings key "ServerManager.ApplicationHostConfig";
// without it, <InstallPath>\config\applicationHost.config of HKLM\SOFTWARE\Microsoft\InetStp (where IIS
// setup records its folder). administration.config is read beside it. Sites, applications, virtual
// directories and application pools come from configuration/system.applicationHost; a site's web.config
// is the one in the physical path of its application's root virtual directory. Called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;

namespace Microsoft.Web.Administration
{
    public enum ProcessModelIdentityType
    {
        LocalSystem = 0,
        LocalService = 1,
        NetworkService = 2,
        SpecificUser = 3,
        ApplicationPoolIdentity = 4,
    }

    public class ServerManager : IDisposable
    {
        public const string ApplicationHostConfigSetting = "ServerManager.ApplicationHostConfig";

        private readonly string _hostPath;
        private readonly Dictionary<string, XmlDocument> _documents = new Dictionary<string, XmlDocument>(StringComparer.OrdinalIgnoreCase);
        private readonly HashSet<string> _dirty = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public ServerManager() : this(DefaultApplicationHostPath())
        {
        }

        public ServerManager(string applicationHostConfigurationPath)
        {
            _hostPath = applicationHostConfigurationPath;
        }

        private static string DefaultApplicationHostPath()
        {
            string path = ConfigurationManager.AppSettings[ApplicationHostConfigSetting];
            if (!string.IsNullOrEmpty(path))
                return path;
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\InetStp"))
            {
                string folder = key == null ? null : key.GetValue("InstallPath") as string;
                if (string.IsNullOrEmpty(folder))
                    folder = Path.Combine(System.Environment.SystemDirectory, "inetsrv");
                return Path.Combine(System.Environment.ExpandEnvironmentVariables(folder), "config", "applicationHost.config");
            }
        }

        /// <summary>The document of a config file, loaded once; a web.config that does not exist yet starts empty.</summary>
        internal XmlDocument Document(string path, bool mustExist)
        {
            XmlDocument doc;
            if (!_documents.TryGetValue(path, out doc))
            {
                doc = new XmlDocument { PreserveWhitespace = true, XmlResolver = null };
                if (File.Exists(path) || mustExist)
                    doc.Load(path);
                else
                    doc.AppendChild(doc.CreateElement("configuration"));
                _documents.Add(path, doc);
            }
            return doc;
        }

        internal XmlDocument HostDocument
        {
            get { return Document(_hostPath, true); }
        }

        internal void MarkDirty(XmlDocument doc)
        {
            foreach (var pair in _documents)
                if (pair.Value == doc)
                    _dirty.Add(pair.Key);
        }

        public Configuration GetApplicationHostConfiguration()
        {
            return new Configuration(this, _hostPath, _hostPath);
        }

        public Configuration GetAdministrationConfiguration()
        {
            string path = Path.Combine(Path.GetDirectoryName(_hostPath), "administration.config");
            Document(path, true);
            return new Configuration(this, path, path);
        }

        /// <summary>The web.config of the application at virtualPath of the site; null when the site has no such application.</summary>
        public Configuration GetWebConfiguration(string siteName, string virtualPath)
        {
            Site site = Sites[siteName];
            Application app = site == null ? null : site.Applications["/" + (virtualPath ?? "").Trim('/')];
            return app == null ? null : app.GetWebConfiguration();
        }

        public Configuration GetWebConfiguration(string siteName)
        {
            return GetWebConfiguration(siteName, "/");
        }

        internal XmlElement HostElement(string path)
        {
            XmlElement element = HostDocument.DocumentElement;
            foreach (string name in path.Split('/'))
            {
                XmlElement child = element[name];
                if (child == null)
                    child = (XmlElement)element.AppendChild(element.OwnerDocument.CreateElement(name));
                element = child;
            }
            return element;
        }

        public SiteCollection Sites
        {
            get { return new SiteCollection(this, HostElement("system.applicationHost/sites").SelectNodes("site").Cast<XmlElement>()); }
        }

        public ApplicationPoolCollection ApplicationPools
        {
            get { return new ApplicationPoolCollection(this, HostElement("system.applicationHost/applicationPools").SelectNodes("add").Cast<XmlElement>()); }
        }

        /// <summary>Writes every file changed through this manager.</summary>
        public void CommitChanges()
        {
            foreach (string path in _dirty)
                _documents[path].Save(path);
            _dirty.Clear();
        }

        public void Dispose()
        {
        }
    }

    public class SiteCollection : IEnumerable<Site>
    {
        private readonly List<Site> _sites;

        internal SiteCollection(ServerManager manager, IEnumerable<XmlElement> elements)
        {
            _sites = elements.Select(e => new Site(manager, e)).ToList();
        }

        public Site this[string name]
        {
            get { return _sites.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public int Count { get { return _sites.Count; } }
        public IEnumerator<Site> GetEnumerator() { return _sites.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Site : ConfigurationElement
    {
        private readonly ServerManager _manager;

        internal Site(ServerManager manager, XmlElement element) : base(manager, element, null)
        {
            _manager = manager;
        }

        public string Name { get { return Element.GetAttribute("name"); } }

        public long Id { get { return long.Parse(Element.GetAttribute("id")); } }

        public ApplicationCollection Applications
        {
            get { return new ApplicationCollection(Element.SelectNodes("application").Cast<XmlElement>().Select(e => new Application(_manager, e))); }
        }
    }

    public class ApplicationCollection : IEnumerable<Application>
    {
        private readonly List<Application> _applications;

        internal ApplicationCollection(IEnumerable<Application> applications)
        {
            _applications = applications.ToList();
        }

        /// <summary>The application at that path (case ignored), or null.</summary>
        public Application this[string path]
        {
            get { return _applications.FirstOrDefault(a => string.Equals(a.Path, path, StringComparison.OrdinalIgnoreCase)); }
        }

        public int Count { get { return _applications.Count; } }
        public IEnumerator<Application> GetEnumerator() { return _applications.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class Application : ConfigurationElement
    {
        private readonly ServerManager _manager;

        internal Application(ServerManager manager, XmlElement element) : base(manager, element, null)
        {
            _manager = manager;
        }

        public string Path { get { return Element.GetAttribute("path"); } }

        public VirtualDirectoryCollection VirtualDirectories
        {
            get { return new VirtualDirectoryCollection(Element.SelectNodes("virtualDirectory").Cast<XmlElement>().Select(e => new VirtualDirectory(_manager, e))); }
        }

        /// <summary>The web.config in the physical path of the root virtual directory.</summary>
        public Configuration GetWebConfiguration()
        {
            VirtualDirectory root = VirtualDirectories["/"] ?? VirtualDirectories[0];
            return new Configuration(_manager, System.IO.Path.Combine(root.PhysicalPath, "web.config"), null);
        }
    }

    public class VirtualDirectoryCollection : IEnumerable<VirtualDirectory>
    {
        private readonly List<VirtualDirectory> _directories;

        internal VirtualDirectoryCollection(IEnumerable<VirtualDirectory> directories)
        {
            _directories = directories.ToList();
        }

        public VirtualDirectory this[int index] { get { return _directories[index]; } }

        public VirtualDirectory this[string path]
        {
            get { return _directories.FirstOrDefault(d => d.Path == path); }
        }

        public int Count { get { return _directories.Count; } }
        public IEnumerator<VirtualDirectory> GetEnumerator() { return _directories.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class VirtualDirectory : ConfigurationElement
    {
        internal VirtualDirectory(ServerManager manager, XmlElement element) : base(manager, element, null)
        {
        }

        public string Path { get { return Element.GetAttribute("path"); } }

        /// <summary>Environment variables (%SystemDrive%...) are expanded, as IIS does.</summary>
        public string PhysicalPath { get { return System.Environment.ExpandEnvironmentVariables(Element.GetAttribute("physicalPath")); } }
    }

    public class ApplicationPoolCollection : IEnumerable<ApplicationPool>
    {
        private readonly List<ApplicationPool> _pools;

        internal ApplicationPoolCollection(ServerManager manager, IEnumerable<XmlElement> elements)
        {
            _pools = elements.Select(e => new ApplicationPool(manager, e)).ToList();
        }

        public ApplicationPool this[string name]
        {
            get { return _pools.FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public int Count { get { return _pools.Count; } }
        public IEnumerator<ApplicationPool> GetEnumerator() { return _pools.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ApplicationPool : ConfigurationElement
    {
        internal ApplicationPool(ServerManager manager, XmlElement element) : base(manager, element, null)
        {
        }

        public string Name { get { return Element.GetAttribute("name"); } }

        public ApplicationPoolProcessModel ProcessModel
        {
            get { return new ApplicationPoolProcessModel(ChildElements["processModel"]); }
        }
    }

    /// <summary>The processModel element of a pool: the account its worker processes run as.</summary>
    public class ApplicationPoolProcessModel
    {
        private readonly ConfigurationElement _element;

        internal ApplicationPoolProcessModel(ConfigurationElement element)
        {
            _element = element;
        }

        public ProcessModelIdentityType IdentityType
        {
            get
            {
                string value = _element["identityType"] as string;
                return string.IsNullOrEmpty(value) ? ProcessModelIdentityType.ApplicationPoolIdentity : (ProcessModelIdentityType)Enum.Parse(typeof(ProcessModelIdentityType), value, true);
            }
            set { _element["identityType"] = value.ToString(); }
        }

        public string UserName
        {
            get { return (string)_element["userName"] ?? ""; }
            set { _element["userName"] = value; }
        }

        public string Password
        {
            get { return (string)_element["password"] ?? ""; }
            set { _element["password"] = value; }
        }
    }
}
