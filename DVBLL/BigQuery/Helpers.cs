using System;
using System.Data;
using System.Linq;
using ZalviRo.Core.Strings;
using ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi;
using ZalviRo.Google.BigQuery.DVWeb;

namespace DVBLL.BigQuery
{
    /// <summary>
    /// The data-source logins of the BigQuery driver: a data source is a configuration of ddibigquery.ini (012's Config);
    /// where it takes the user ID and password as project ID and refresh token, the portal gets the token for the
    /// authorization code the user brings back, with the client ID and secret of that configuration (028's RefreshTokenHelper).
    /// </summary>
    public class Helpers
    {
        public static bool IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(string dsn)
        {
            if (string.IsNullOrEmpty(dsn))
                return false;
            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(Config.INI);
            return ini.ReadSections().Contains(dsn, StringComparer.OrdinalIgnoreCase) && new Config(dsn).UseUserAndPasswordAsProjectIdAndRefreshToken;
        }

        public Uri GetAuthorizationRequestUrlFromDSN(string dsn)
        {
            return new RefreshTokenHelper().GetAuthorizationRequestUrlFromClientID(new Config(dsn).ClientId);
        }

        public string GenerateRefreshToken(string authCode, string dsn)
        {
            var config = new Config(dsn);
            return new RefreshTokenHelper().GenerateRefreshToken(config.ClientId, config.ClientSecret, authCode).ToNonSecureString();
        }

        public DataTable GetProjects(string refreshToken, string dsn)
        {
            var config = new Config(dsn);
            return new RefreshTokenHelper().GetProjects(config.ClientId, config.ClientSecret, refreshToken.ToSecureString());
        }
    }
}
