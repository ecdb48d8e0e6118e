/*
 * Loads server settings once and applies them both to this object's cache properties and to static
 * switches on other classes, such as error formatting, JSON support and LINQPad compatibility. The
 * constructor runs Configure, which reads a custom configuration file whose path comes from a
 * settings property. It then sets the ORM connection, picks real or null schema and data caches,
 * and reads one flag from a second, mapped configuration file. ConfigureOld applies the same
 * switches from the web application's appSettings instead.
 */
using System;
using System.Configuration;
using System.Web;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.MS.OData.Common.DynamicLinq.DynamicTypes;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.OData.Server.Configuration;
using Data = ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.Leo;
using BelmeZa.ODataRequestHandler;
using LEOLib;
using Paths = BelmeZa.Paths;
using ZalviRo.Linq.Dynamic;

namespace BelmeZa
{
    public class GlobalData
    {
        /// <summary>
        /// Enables Windows impersonation for Windows User and Password DdiDsn.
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
            // New configuration format.
            var sp = new Settings();

            var fn = sp.GetProperty("zalviro.cndodata.settings.filepath");
            // The section type is registered for this file before Open is called on it.
            CustomConfigSection<CnDODataServerConfig>.SetType(fn);

            var config = CustomConfigSection<CnDODataServerConfig>.Open(fn);

            ODataLeoXmlEventReporter.DisableLEO = config.GeneralSettings.DisableLEO;

            // The ORM layer receives the connection settings before its connection string is set
            // two steps later.
            ZalviRo.MS.OData.OrmCache.Common.SetConnectionSettings(config.Connection, false);

            var ddidsn = config.Connection.DdiDsn;

            // A missing or blank DSN falls back to a fixed default name, and the SQL Server host
            // is then looked up from whichever name is used.
            if (string.IsNullOrWhiteSpace(ddidsn))
            {
                ddidsn = "Local SQL Server";
            }

            var serverName = Helper.GetSqlServerServerFromDdiConfig(ddidsn);

            ZalviRo.MS.OData.OrmCache.Common.SetConnectionString(config.Connection.BuildEFConnectionStringFromServerName(serverName));

            ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces = config.GeneralSettings.AutoCreateNS;

            // Disabling a cache swaps in a null implementation instead of leaving the property
            // unset, so Schemas and DataCache are never null after construction.
            if (config.CacheSettings.DisableSchemaCache)
            {
                Schemas = new NullSchemas();
            }
            else
            {
                Schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
            }
            if (config.CacheSettings.DisableDataCache)
            {
                DataCache = new NullDataCache();
            }
            else
            {
                DataCache = new ZalviRo.MS.OData.OrmCache.DataCache();
            }
            ZalviRo.MS.OData.OrmCache.DataCache.DontCompressData = config.CacheSettings.DisableDataCompression;

            var disableDynamicTypeCache = config.GeneralSettings.DisableDynamicTypeCache;
            DynamicTypesCache = new DynamicTypeCache { DisableCaching = disableDynamicTypeCache };

            // Compatibility mode turns on three settings in other classes together: fake keys, an
            // underscore replacement for blanks in entity type names, and the path helper flag.
            if (config.GeneralSettings.LinqPadV4Compatible)
            {
                KeyFieldInfo.EnableFakeKey(true);
                EntityTypeInfo.SetBlankReplacementChar("_");
                Paths.PathHlp.LinqpadV4Compatible = true;
            }

            MyHandler.IncludeStackTraceInErrors = config.GeneralSettings.IncludeStackTraceInErrors;

            MyHandler.SendHtmlEncodedErrorMessage = config.GeneralSettings.SendHtmlEncodedErrorMessage;

            SharedFolderRENRINOProjectQueryHandler.DisableJson = config.GeneralSettings.DisableJson;

            ISettingProperty sp1 = new Settings();

            var appSettingsFishFileName = sp1.GetProperty("zalviro.webportal.settings.filepath");

            // The second file is opened as a mapped exe configuration and only its appSettings are
            // read.
            var configFish = ConfigurationManager.OpenMappedExeConfiguration(
                new ExeConfigurationFileMap
                {
                    ExeConfigFilename = appSettingsFishFileName,
                },
                ConfigurationUserLevel.None);

            // bool.Parse accepts only true or false in any letter case; any other stored text
            // throws, which aborts construction.
            EnableWindowsImpersonationForDatabaseConnections = bool.Parse(GetAppSettingValue(configFish, "EnableWindowsImpersonationForDatabaseConnections", "false"));
        }

        private void ConfigureOld()
        {
            // Each value here has its own default; for example a missing database key yields the
            // fixed default database name.
            var ddidsn = ConfigurationManager.AppSettings["ddidsn"];

            if (string.IsNullOrWhiteSpace(ddidsn))
            {
                ddidsn = "Local SQL Server";
            }

            var serverName = Helper.GetSqlServerServerFromDdiConfig(ddidsn);

            var database = ConfigurationManager.AppSettings["database"];

            if (string.IsNullOrWhiteSpace(database))
            {
                database = "CnDOData";
            }

            ZalviRo.MS.OData.OrmCache.Common.SetConnectionString(serverName, database);

            ZalviRo.MS.OData.OrmCache.Schemas.AutoCreateNameSpaces = GetBool("autoCreateNS", false);

            if (GetBool("disableSchemaCache", false))
            {
                Schemas = new NullSchemas();
            }
            else
            {
                Schemas = new ZalviRo.MS.OData.OrmCache.Schemas();
            }
            if (GetBool("disableDataCache", false))
            {
                DataCache = new NullDataCache();
            }
            else
            {
                DataCache = new ZalviRo.MS.OData.OrmCache.DataCache();
            }
            ZalviRo.MS.OData.OrmCache.DataCache.DontCompressData = GetBool("disableDataCompression", false);

            var disableDynamicTypeCache = GetBool("disableDynamicTypeCache", false);
            DynamicTypesCache = new DynamicTypeCache { DisableCaching = disableDynamicTypeCache };

            if (GetBool("linqPadV4Compatible", false))
            {
                KeyFieldInfo.EnableFakeKey(true);
                EntityTypeInfo.SetBlankReplacementChar("_");
                Paths.PathHlp.LinqpadV4Compatible = true;
            }

            MyHandler.IncludeStackTraceInErrors = GetBool("IncludeStackTraceInErrors", true);

            MyHandler.SendHtmlEncodedErrorMessage = GetBool("SendHtmlEncodedErrorMessage", false);

            SharedFolderRENRINOProjectQueryHandler.DisableJson = GetBool("disableJson", false);
        }

        /// <summary>
        /// A missing key returns the default. A present value goes through Convert.ChangeType,
        /// which accepts only true or false text, so a value such as 1 throws FormatException.
        /// </summary>
        private static bool GetBool(string name, bool defaultVal = false)
        {
            var res = ConfigurationManager.AppSettings[name];
            if (res == null)
            {
                return defaultVal;
            }

            return (bool)Convert.ChangeType(res, typeof(bool));
        }

        private static string GetAppSettingValue(System.Configuration.Configuration appSettings, string propertyName, string defaultValue)
        {
            string value = null;
            try
            {
                // A missing key makes the indexer return null, so reading Value throws; the catch
                // leaves value null.
                value = appSettings.AppSettings.Settings[propertyName].Value;
            }
            catch (Exception)
            {
                // should be caught if setting does not exist.
            }
            // When the setting is missing and a default exists, the default is added to the file
            // and saved. A failed save is ignored, and the default is still returned. With a null
            // default, a missing setting returns null.
            if ((value == null) && (defaultValue != null))
            {
                try
                {
                    appSettings.AppSettings.Settings.Add(propertyName, defaultValue);
                    appSettings.Save();
                }
                catch (Exception)
                {
                    // whatever if it cannot be written.
                }
                value = defaultValue;
            }

            return value;
        }
    }
}
