/*
 * Reads the server config file path from settings and opens CnDODataServerConfig from that file.
 * It applies the file's connection settings to Common before returning, so Common.GetContext calls
 * made after this can use them.
 */
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.OData.Server.Configuration;

namespace ZalviRo.SechlpSX.OData
{
    static class StaticConfiguration
    {
        static internal CnDODataServerConfig ConfigureOrm()
        {
            Settings settings = new Settings();
            string path = settings.GetProperty("zalviro.cndodata.settings.filepath");

            CustomConfigSection<CnDODataServerConfig>.SetType(path, null);
            CnDODataServerConfig config = CustomConfigSection<CnDODataServerConfig>.Open(path, false, false);

            Common.SetConnectionSettings(config.Connection, true);

            return config;
        }

        static internal void ConfigureMapper()
        {
            Dto.ConfigureMapper();
        }
    }
}
