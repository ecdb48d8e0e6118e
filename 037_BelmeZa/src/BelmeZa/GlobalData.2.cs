/*
 * Loads the OData server's configuration once and turns it into shared state: it takes the
 * settings file path from Settings, opens that file as CnDODataServerConfig, pushes connection
 * details and feature switches into static members of other classes, and keeps the schema, data
 * and dynamic-type caches as instance properties. A second settings file, found the same way,
 * supplies the impersonation flag. Because all of this runs in the constructor and Global builds
 * one instance at application start, every setting is fixed for the life of the application
 * domain, and static flags written here replace the defaults those classes set for themselves.
 */
using System;
using System.Configuration;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.OData.Server.Configuration;
using BelmeZa.Leo;
using BelmeZa.ODataRequestHandler;
using BelmeZa.Paths;

namespace BelmeZa
{
    public class GlobalData
    {
        /// <summary>
        /// Read from the web portal settings file, not the OData one;
        /// SecurityHelper.PrepareForImpersonation checks it before touching any identity.
        /// </summary>
        public bool EnableWindowsImpersonationForDatabaseConnections { get; private set; }
        public ISchemas Schemas { get; private set; }
        public IDataCache DataCache { get; private set; }
        public DynamicTypeCache DynamicTypesCache { get; private set; }
        

        public GlobalData()
        {
            Configure();
        }

        private void Configure()
        {
            ISettingProperty s = new Settings();
            // The settings key yields the path of the OData settings file; SetType and Open both
            // receive that same path, SetType first.
            string settingsFile = s.GetProperty("zalviro.cndodata.settings.filepath");

            CustomConfigSection<CnDODataServerConfig>.SetType(settingsFile);
            CnDODataServerConfig cfg = CustomConfigSection<CnDODataServerConfig>.Open(settingsFile);

            ODataLeoXmlEventReporter.DisableLEO = cfg.GeneralSettings.DisableLEO;

            Common.SetConnectionSettings(cfg.Connection);
            string dsn = cfg.Connection.DdiDsn;
            // A blank DdiDsn falls back to the name "Local SQL Server", which Helper then maps to
            // the server name used to build the connection string, so an empty DSN in the file
            // still yields a server.
            if (string.IsNullOrWhiteSpace(dsn))
                dsn = "Local SQL Server";
            string server = Helper.GetSqlServerServerFromDdiConfig(dsn);
            string catalog = cfg.Connection.Catalog;
            if (string.IsNullOrWhiteSpace(catalog))
                catalog = "CnDOData";
            string connectionString = cfg.Connection.BuildEFConnectionStringFromServerName(server);
            Common.SetConnectionString(connectionString);

            ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces = cfg.GeneralSettings.AutoCreateNS;

            bool disableSchemaCache = cfg.CacheSettings.DisableSchemaCache;
            // A disabled schema cache gets a NullSchemas object rather than null, so after
            // Configure the property is set on either branch; the data cache below follows the
            // same pattern.
            if (disableSchemaCache)
                Schemas = new ZalviRo.MS.OData.Metadata.NullSchemas();
            else
                Schemas = new Schemas();

            bool disableDataCache = cfg.CacheSettings.DisableDataCache;
            if (disableDataCache)
                DataCache = new ZalviRo.MS.OData.Data.Caching.NullDataCache();
            else
                DataCache = new DataCache();

            bool disableDataCompression = cfg.CacheSettings.DisableDataCompression;
            // This is a static switch on the DataCache class, so it applies to every DataCache,
            // not only the instance created above.
            ZalviRo.MS.OData.OrmCache.DataCache.DontCompressData = disableDataCompression;

            bool disableDynamicTypeCache = cfg.GeneralSettings.DisableDynamicTypeCache;
            DynamicTypesCache = new DynamicTypeCache()
            {
                DisableCaching = disableDynamicTypeCache
            };

            bool linqPadV4Compatible = cfg.GeneralSettings.LinqPadV4Compatible;
            // When the linqPadV4Compatible flag is set, three process-wide switches are turned on
            // together: fake keys, "_" as the blank replacement character and the PathHlp flag;
            // when it is false none of them is touched and each keeps its own default.
            if (linqPadV4Compatible)
            {
                KeyFieldInfo.EnableFakeKey(true);
                EntityTypeInfo.SetBlankReplacementChar("_");
                PathHlp.LinqpadV4Compatible = true;
            }

            // These overwrite the defaults from MyHandler's static constructor (stack traces on,
            // HTML encoding off), because Application_Start runs before any request reaches the
            // handler.
            MyHandler.IncludeStackTraceInErrors = cfg.GeneralSettings.IncludeStackTraceInErrors;
            MyHandler.SendHtmlEncodedErrorMessage = cfg.GeneralSettings.SendHtmlEncodedErrorMessage;
            SharedFolderRENRINOProjectQueryHandler.DisableJson = cfg.GeneralSettings.DisableJson;
            
            ISettingProperty settings = new Settings();
            ExeConfigurationFileMap map = new ExeConfigurationFileMap();
            map.ExeConfigFilename = settings.GetProperty("zalviro.webportal.settings.filepath");
            System.Configuration.Configuration c = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
            // Boolean.Parse accepts only "true" or "false" in any letter case, so any other text
            // in the file throws FormatException out of the constructor and out of
            // Application_Start.
            EnableWindowsImpersonationForDatabaseConnections = Boolean.Parse(GetAppSettingValue(c, "EnableWindowsImpersonationForDatabaseConnections", "false"));
        }

        private void ConfigureOld()
        {
            string dsn = ConfigurationManager.AppSettings["ddidsn"];
            if (String.IsNullOrWhiteSpace(dsn))
                dsn = "Local SQL Server";
            string server = Helper.GetSqlServerServerFromDdiConfig(dsn);
            string catalog = ConfigurationManager.AppSettings["database"];
            if (String.IsNullOrWhiteSpace(catalog))
                catalog = "CnDOData";
            Common.SetConnectionString(server, catalog);

            ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces = GetBool("autoCreateNS");

            bool disableSchemaCache = GetBool("disableSchemaCache");
            if (disableSchemaCache)
                Schemas = new ZalviRo.MS.OData.Metadata.NullSchemas();
            else
                Schemas = new Schemas();

            bool disableDataCache = GetBool("disableDataCache");
            if (disableDataCache)
                DataCache = new ZalviRo.MS.OData.Data.Caching.NullDataCache();
            else
                DataCache = new DataCache();

            bool disableDataCompression = GetBool("disableDataCompression");
            ZalviRo.MS.OData.OrmCache.DataCache.DontCompressData = disableDataCompression;

            DynamicTypesCache = new DynamicTypeCache()
            {
                DisableCaching = GetBool("disableDynamicTypeCache")
            };

            bool linqPadV4Compatible = GetBool("linqPadV4Compatible");
            if (linqPadV4Compatible)
            {
                KeyFieldInfo.EnableFakeKey(true);
                EntityTypeInfo.SetBlankReplacementChar("_");
                PathHlp.LinqpadV4Compatible = true;
            }

            MyHandler.IncludeStackTraceInErrors = GetBool("IncludeStackTraceInErrors", true);
            MyHandler.SendHtmlEncodedErrorMessage = GetBool("SendHtmlEncodedErrorMessage");
            SharedFolderRENRINOProjectQueryHandler.DisableJson = GetBool("disableJson");
        }

        private static bool GetBool(string name, bool defaultVal = false)
        {
            string v = ConfigurationManager.AppSettings[name];
            return v == null ? defaultVal : (bool)Convert.ChangeType(v, typeof(bool));
        }
        /// <summary>
        /// Returns the named appSetting from an opened configuration; for an absent key the indexer
        /// yields null, the resulting exception is swallowed and, if a default is given, the
        /// default is added to the file and saved before it is returned. Example: with no
        /// EnableWindowsImpersonationForDatabaseConnections entry, an entry "false" is written and
        /// "false" is returned. A failed save is ignored and the default is still returned.
        /// </summary>
        private static string GetAppSettingValue(System.Configuration.Configuration appSettings, string propertyName, string defaultValue)
        {
            string ret = null;

            try
            {
                ret = appSettings.AppSettings.Settings[propertyName].Value;
            }
            catch (Exception)
            {
            }

            if (ret == null && defaultValue != null)
            {
                try
                {
                    appSettings.AppSettings.Settings.Add(propertyName, defaultValue);
                    appSettings.Save();
                }
                catch (Exception)
                {
                }
                ret = defaultValue;
            }

            return ret;
        }

    }
}
