using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using ZalviRo.Configuration.Common;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.dordelix.IO;

namespace ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization
{
    /// <summary>
    /// This class help in finding and reading/writing cache files.
    /// </summary>
    public class PersistentCacheHelper
    {
        /// <summary>
        /// Subdirectory name for cache files that are not tied to one item.
        /// </summary>
        public const String GlobalSubdirectory = "$Global$";

        /// <summary>
        /// Create a new instance of PersistentCacheHelper.
        /// </summary>
        /// <param name="configurationName">Connection Configuration name</param>
        /// <param name="whichCache">Catalog cache identifier: OptionsEnum.{Cubes|Queries|Rfc}</param>
        /// <param name="extraSubdirectory">extra subdirecory if required</param>
        public PersistentCacheHelper(String configurationName , Catalog.OptionsEnum whichCache, String extraSubdirectory = null)
        {
            _configurationName = configurationName;
            _whichCache = whichCache;
            _extraSubdirectory = extraSubdirectory;
        }

        /// <summary>
        /// Path to the cache root folder.
        /// </summary>
        public String GetCacheFilesPath(Boolean createFolder = false)
        {
            // Layout: ProgramData folder\SAP\configuration name\Caching\Catalog\encoded cache
            // name, plus the optional extra subdirectory.
            var sfolders = ((ISettingsFolders)(new SettingsFolders()));
            var programData = sfolders.GetRENRINOProgramDataFolder();
            // Trim throws when configurationName is null.
            var ret = Path.Combine(programData, "SAP", _configurationName.Trim(), @"Caching\Catalog", ZalviRo.Core.IO.ValidNTFSFileNameHelper.Encode(_whichCache.ToString()));
            if (null != _extraSubdirectory)
                ret = Path.Combine(ret, _extraSubdirectory);
            // Creates the folder only when asked, so reading does not create folders.
            if (createFolder)
                Directory.CreateDirectory(ret);
            return ret;
        }

        /// <summary>
        /// Build a cache file name identified by the path. 
        /// </summary>
        /// <param name="path">Cache identifier. The path is used as is, only trimed and encoded (<see cref="ZalviRo.dordelix.IO.ValidFileNameHelper"/>). If path is '" or empty str then default cache file is used. If path is directory then the default file is used in this directory. Existing (at time of writing) map directly indentifier => cache file (no history, no modification or access time etc...)</param>
        /// <param name="createFolder"> if true then create folder</param>
        /// <returns></returns>
        public String BuildCacheFilePath(String path , Boolean createFolder = false)
        {
            // A blank path maps to the "*" identifier, which is encoded into the default cache
            // file name.
            if (String.IsNullOrWhiteSpace(path))
                path = "*";
            else
                path = path.Trim();
            var file = Path.Combine(GetCacheFilesPath(createFolder), ZalviRo.Core.IO.ValidNTFSFileNameHelper.Encode(path.Trim()) + ".xml");
            return file;
        }

        /// <summary>
        /// Update the cache data. cache is identified by the path.
        /// </summary>
        /// <param name="path">cache identifier<see cref="BuildCacheFilePath"/></param>
        /// <param name="lst">data</param>
        public void UpdateCache(String path, TableDefinitionList lst)
        {
            // Overwrites any existing file; there is one file per identifier and no history.
            var theFile = BuildCacheFilePath(path, createFolder: true);
            var xmlSerializer = new XmlSerializer(typeof(TableDefinitionList));
            using (Stream stream = new FileStream(theFile, FileMode.Create))
            {
                xmlSerializer.Serialize(stream, lst);
            }
        }

        public TableDefinitionList ReadCache(String path)
        {
            var theFile = BuildCacheFilePath(path);
            var xmlSerializer = new XmlSerializer(typeof(TableDefinitionList));
            TableDefinitionList lst;
            // Throws FileNotFoundException when the file has not been written; the caller handles
            // the miss.
            using (Stream stream = new FileStream(theFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                lst = (TableDefinitionList)xmlSerializer.Deserialize(stream);
            }            
            return lst;
        }

        String _configurationName;
        Catalog.OptionsEnum _whichCache;
        String _extraSubdirectory;

    }

    /// <summary>
    /// Help writing and reading the serialization files.
    /// </summary>
    public class Serializer
    {

        #region public methods
        /// <summary>
        /// programData is passed to Path.Combine twice; because it is rooted, the result still
        /// starts at programData.
        /// </summary>
        static public String GetCacheFilePath(String configName)
        {
            var sfolders = ((ISettingsFolders)(new SettingsFolders()));
            var programData = sfolders.GetRENRINOProgramDataFolder();
            return Path.Combine(programData, programData, "SAP", configName, "CatalogCache");
        }
        /// <summary>
        /// Does nothing; no file is written.
        /// </summary>
        static public void SerializeTablesList(String configName, ITablesList tables, OptionsEnum forWhichCache)
        {
        }
        #endregion public methods
    }

    /// <summary>
    /// Contains minimal data about catalog
    /// </summary>
    public class TableDefinition
    {
        /// <summary>
        /// Only path, comment and type are stored, enough to rebuild the table list without
        /// contacting the server.
        /// </summary>
        public String Path { get; set; }
        public String Comment { get; set; }
        public ZalviRo.Data.Catalog.Generic.TableTypeEnum Type { get; set; }

        #region helpers
        static public TableDefinition FromIOneTableDefinition(IOneTableDefinition td)
        {
            // A non-null Type must be TableTypeEnum so the cast below works; a null Type passes
            // the check but the cast to the enum then throws.
            if (null != td.Type && typeof(ZalviRo.Data.Catalog.Generic.TableTypeEnum) != td.Type.GetType())
                throw new ArgumentException("Type must be of type ZalviRo.Data.Catalog.Generic.TableTypeEnum", "td.Type");
            return new TableDefinition {
                Path = td.Path,
                Comment = td.Comment,
                Type = (ZalviRo.Data.Catalog.Generic.TableTypeEnum)td.Type                
            };
        }
        public IOneTableDefinition ToIOneTableDefinition()
        {
            var table = new IOneTableDefinitionImpl();
            table.Path = this.Path;
            table.Comment = this.Comment;
            table.Type = this.Type;
            return table;
        }
        #endregion helpers
    }

    /// <summary>
    /// List of <see cref="ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.TableDefinition"/> so that this list can serialized (see <see cref="ZalviRo.Sap.Client.Data.Catalog.Caching.Serialization.PersistentCacheHelper"/> )
    /// </summary>
    public class TableDefinitionList : List<TableDefinition>
    {
        #region helpers
        /// <summary>
        /// Converts item by item and stops at the first item whose Type is not a TableTypeEnum.
        /// </summary>
        public static TableDefinitionList FromITablesList(ITablesList lst)
        {
            TableDefinitionList lstRet = new TableDefinitionList();
            foreach (var x in lst)
            {
                lstRet.Add(TableDefinition.FromIOneTableDefinition(x));
            }
            return lstRet;
        }
        public ITablesList ToITablesList()
        {
            ITablesList lstRet = new ITablesListImpl();
            foreach (var x in this)
            {
                lstRet.Add(x.ToIOneTableDefinition());
            }
            return lstRet;
        }
        #endregion helpers
    }
}
