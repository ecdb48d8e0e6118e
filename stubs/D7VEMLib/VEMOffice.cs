// Stand-in for the engine's export service (D7VEMLib "VEM" in process, D7VEMSERVICELib as a Windows
// service), part of the product's absent native engine. One store per process keeps the subscribers
// and their exports; every office object (VEMOfficeClass, VEMOfficeServiceClass, the provider's)
// reaches it. An export of a project query opens the project with the engine stand-in
// (new CnDvnrtEXO(), stubs/d7vnrtEXLib), and ExportOutputFormat runs the query and writes its rows
// with the report outputs (018, 100): see VEMOutputs. HTML and PDF come from the engine's renderer,
// which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using d7vnrtEXLib;

namespace D7VEMLib
{
    /// <summary>The export office, in process (coclass VEMOffice).</summary>
    public class VEMOfficeClass : IVEMOffice, IVEMOffice2, IVEMOfficeInternal
    {
        private static readonly object Sync = new object();
        private static readonly Dictionary<string, VEMExportManagerX> Subscribers = new Dictionary<string, VEMExportManagerX>();
        private static int _lastSubscriber;

        /// <summary>Flags given by SetInternalFlags.</summary>
        public int InternalFlags { get; private set; }

        /// <summary>Number of subscribers the service holds now.</summary>
        public static int SubscriberCount
        {
            get { lock (Sync) return Subscribers.Count; }
        }

        public string Subscribe()
        {
            return SubscribeEx(null);
        }

        /// <summary>A new subscriber; without a connection id it gets its own.</summary>
        public string SubscribeEx(string ConnectionID)
        {
            lock (Sync)
            {
                string id = "vem_" + (++_lastSubscriber).ToString(CultureInfo.InvariantCulture);
                Subscribers.Add(id, new VEMExportManagerX(id, string.IsNullOrEmpty(ConnectionID) ? "connection_" + id : ConnectionID));
                return id;
            }
        }

        public VEMExportManager Enter(string ID)
        {
            lock (Sync)
            {
                VEMExportManagerX manager;
                if (ID == null || !Subscribers.TryGetValue(ID, out manager))
                    throw new ArgumentException("D7VEM: no subscriber with ID " + ID + ".", nameof(ID));
                return manager;
            }
        }

        /// <summary>Deletes the subscriber with its exports and their files.</summary>
        public void Delete(string ID)
        {
            VEMExportManagerX manager = (VEMExportManagerX)Enter(ID);
            lock (Sync)
                Subscribers.Remove(ID);
            manager.DeleteAll();
        }

        public void DeleteAll()
        {
            foreach (string id in (string[])BrowseSubscribers2())
                Delete(id);
        }

        public void BrowseSubscribers(ref object ret)
        {
            ret = BrowseSubscribers2();
        }

        public object BrowseSubscribers2()
        {
            lock (Sync)
                return Subscribers.Keys.ToArray();
        }

        public bool IsValidSubscriberId(string ID)
        {
            lock (Sync)
                return ID != null && Subscribers.ContainsKey(ID);
        }

        /// <summary>The objects the export clients ask for: the login cookie and the connection infos.</summary>
        public object CreateObject(string ProgID)
        {
            switch (ProgID)
            {
                case "D7CookieX.D7CookieX.1":
                    return new D7COOKIXLib.D7CookieX();
                case "D7VEM.VEMGetDatabaseConnectionInfos.1":
                    return new VEMGetDatabaseConnectionInfosX();
                default:
                    throw new ArgumentException("D7VEM: class not registered: " + ProgID, nameof(ProgID));
            }
        }

        /// <summary>The stand-in's output formats are fixed (VEMOutputs): nothing to reload.</summary>
        public void OnOutputsChanged()
        {
        }

        public IVEMSubscriberController GetSubscriberController()
        {
            return new VEMSubscriberControllerX(this);
        }

        public void SetInternalFlags(int flags, object extra)
        {
            InternalFlags = flags;
        }
    }

    /// <summary>Cancels an export: the stand-in exports synchronously, so the export is ended.</summary>
    public class VEMSubscriberControllerX : IVEMSubscriberController
    {
        private readonly IVEMOffice _office;

        internal VEMSubscriberControllerX(IVEMOffice office)
        {
            _office = office;
        }

        public object CancelExport(string subscriberID, int exportID, object extra)
        {
            _office.Enter(subscriberID).Enter(exportID).EndExport();
            return true;
        }
    }

    /// <summary>One subscriber: its exports by id.</summary>
    public class VEMExportManagerX : VEMExportManager, IVEMExportManager2
    {
        private readonly Dictionary<int, VEMExportItemX> _items = new Dictionary<int, VEMExportItemX>();
        private readonly string _connectionId;
        private int _lastItem;

        internal VEMExportManagerX(string subscriberId, string connectionId)
        {
            SubscriberId = subscriberId;
            _connectionId = connectionId;
        }

        public string SubscriberId { get; }

        /// <summary>Opens the project and finds the item; only queries are exported.</summary>
        public int PrepareNewExport(string ProjectPath, int ItemType, string ItemName)
        {
            lock (_items)
            {
                int id = ++_lastItem;
                _items.Add(id, new VEMExportItemX(SubscriberId + "_" + id.ToString(CultureInfo.InvariantCulture), ProjectPath, ItemType, ItemName));
                return id;
            }
        }

        public VEMExportItem Enter(int ID)
        {
            lock (_items)
            {
                VEMExportItemX item;
                if (!_items.TryGetValue(ID, out item))
                    throw new ArgumentException("D7VEM: no item with ID " + ID.ToString(CultureInfo.InvariantCulture) + " for export.", nameof(ID));
                return item;
            }
        }

        public void Delete(int ID)
        {
            DeleteEx(ID, true);
        }

        public void DeleteEx(int ID, bool bPurgeTempFiles)
        {
            VEMExportItemX item = (VEMExportItemX)Enter(ID);
            lock (_items)
                _items.Remove(ID);
            item.EndExport();
            if (bPurgeTempFiles)
                item.PurgeFiles();
        }

        internal void DeleteAll()
        {
            foreach (int id in (int[])BrowseExportItems2())
                DeleteEx(id, true);
        }

        public void BrowseExportItems(ref object ret)
        {
            ret = BrowseExportItems2();
        }

        public object BrowseExportItems2()
        {
            lock (_items)
                return _items.Keys.ToArray();
        }

        public string ConnectionID()
        {
            return _connectionId;
        }
    }

    /// <summary>An export of a project query; the project stays open until EndExport.</summary>
    public class VEMExportItemX : VEMExportItem
    {
        public const int StatePrepared = 0;
        public const int StateExported = 1;
        public const int StateEnded = 2;

        private readonly string _key;
        private readonly Dictionary<string, object> _objects = new Dictionary<string, object>();
        private IZalviRoProject _project;
        private string _folder;
        private string _pagePath;

        internal VEMExportItemX(string key, string projectPath, int itemType, string itemName)
        {
            if (itemType != 1) // PROJECTLib.d7projectItemType.d7prjItemQuery
                throw new NotSupportedException("D7VEM: the export service stand-in exports queries only.");
            _key = key;
            ProjectName = projectPath;
            ItemType = itemType;
            ItemName = itemName;
            _project = new CnDvnrtEXO().GetProject();
            _project.Open(projectPath);
            Query.ToString(); // an unknown item name throws here, as the service refuses it
        }

        private IZalviRoPrjItemQueryBase Query
        {
            get
            {
                if (_project == null)
                    throw new InvalidOperationException("D7VEM: the export has ended.");
                return _project.Queries[ItemName];
            }
        }

        public int State { get; private set; }

        public string ProjectName { get; }

        public int ItemType { get; }

        public string ItemName { get; }

        public string LEOItemID => _key;

        /// <summary>The query's parameters; values set on them are used by the next export.</summary>
        public object GetParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
        {
            return Query[0];
        }

        public string GenerateJSONParameters(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos)
        {
            var values = new Dictionary<string, object>();
            foreach (ZalviRoParameterXO parameter in Query[0])
                values[parameter.Name] = parameter.Value;
            return Newtonsoft.Json.JsonConvert.SerializeObject(values);
        }

        public string GetDefaultDestination()
        {
            return Query.DefaultDestination;
        }

        public void AddObject(string Identifier, object pInterface)
        {
            _objects[Identifier] = pInterface;
        }

        /// <summary>
        /// Runs the query and writes its rows in the named output format (VEMOutputs) into a folder
        /// of its own under PreferredTempPath (the temp folder when empty).
        /// </summary>
        public void ExportOutputFormat(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string OutputFormatName, string InitialFile, string Topic, string FileNameOutFormat, string PreferredTempPath, int ExportFlags)
        {
            IZalviRoPrjItemQueryBase query = Query;
            if (pGetDatabaseConnectionInfos != null && !string.IsNullOrEmpty(pGetDatabaseConnectionInfos.UserID))
            {
                object alias;
                ((IZalviRoPrjItemQueryBase2)query).GetNativeSQL(out alias, null);
                _project.SetLogin((string)alias, pGetDatabaseConnectionInfos.UserID, pGetDatabaseConnectionInfos.Password);
            }
            string folder = Path.Combine(string.IsNullOrEmpty(PreferredTempPath) ? Path.GetTempPath() : PreferredTempPath, _key);
            Directory.CreateDirectory(folder);
            string name = string.Concat(ItemName.Split(Path.GetInvalidFileNameChars()));
            string path = Path.Combine(folder, name + VEMOutputs.GetExtension(OutputFormatName));
            VEMOutputs.Write(OutputFormatName, query, path);
            _folder = folder;
            _pagePath = path;
            State = StateExported;
        }

        /// <summary>The output is one file: the master (0) and the first page (1) are both that file.</summary>
        public string GetPagePath(int index)
        {
            if (_pagePath == null)
                throw new InvalidOperationException("D7VEM: nothing exported yet.");
            if (index != 0 && index != 1)
                throw new ArgumentOutOfRangeException(nameof(index));
            return _pagePath;
        }

        public string GetElementPath(int index, string Identifier)
        {
            throw new NotSupportedException("D7VEM: page elements come from the engine's renderer, which the stand-in does not have.");
        }

        public int ExportHTML(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            throw new NotSupportedException("D7VEM: HTML comes from the engine's renderer, which the stand-in does not have.");
        }

        public void ExportPDF(VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, string PreferredTempPath, int ExportFlags)
        {
            throw new NotSupportedException("D7VEM: PDF comes from the engine's renderer, which the stand-in does not have.");
        }

        /// <summary>Closes the project; the exported file stays until the export is deleted.</summary>
        public void EndExport()
        {
            if (_project != null)
            {
                _project.Close();
                _project = null;
            }
            State = StateEnded;
        }

        internal void PurgeFiles()
        {
            if (_folder != null && Directory.Exists(_folder))
                Directory.Delete(_folder, true);
            _pagePath = null;
        }
    }

    /// <summary>The login an export runs with, and the client it runs for.</summary>
    public class VEMGetDatabaseConnectionInfosX : VEMGetDatabaseConnectionInfos, IVEMGetDatabaseConnectionImpersonationInfos
    {
        public string UserID { get; set; }

        public string Password { get; set; }

        public string ExternallyAuthenticatedString { get; set; }

        public int ClientProcessID { get; set; }

        public int ClientThreadID { get; set; }

        public object extra { get; set; }
    }
}

namespace D7VEMSERVICELib
{
    /// <summary>The office of the export service; here it reaches the same store as the in-process one.</summary>
    public class VEMOfficeServiceClass : D7VEMLib.VEMOfficeClass
    {
    }

    /// <summary>The service's office provider (CLSID C0A0CD88-6ED6-402C-B895-9284FA324BB4).</summary>
    [System.Runtime.InteropServices.Guid("C0A0CD88-6ED6-402C-B895-9284FA324BB4")]
    public class VEMOfficeServiceProviderClass : VEMOfficeServiceProvider
    {
        public D7VEMLib.IVEMOffice GetVEMOffice(int flags, object extra)
        {
            return new VEMOfficeServiceClass();
        }
    }
}

namespace D7COOKIXLib
{
    /// <summary>Stand-in for the engine's cookie object (ProgID D7CookieX.D7CookieX.1): strings by key.</summary>
    public class D7CookieX : ID7Cookie
    {
        private readonly Dictionary<string, string> _strings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetStringAt(string Key, string String)
        {
            _strings[Key] = String;
        }

        /// <summary>An unknown key gives an empty string.</summary>
        public string GetStringAt(string Key)
        {
            string value;
            return _strings.TryGetValue(Key, out value) ? value : string.Empty;
        }
    }
}
