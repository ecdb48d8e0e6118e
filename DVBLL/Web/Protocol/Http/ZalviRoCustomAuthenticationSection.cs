using System.Configuration;

namespace DVBLL.Web.Protocol.Http
{
    /// <summary>
    /// The portal's ZalviRoAuthentication section (DVWEBSiteConfig's b and c modes): 034's settings with the web-login
    /// data source and the HA1 cache tracing, as the OData site's section has them.
    /// </summary>
    public class ZalviRoCustomAuthenticationSection : ZalviRo.Web.Protocol.Http.CustomAuthenticationSection
    {
        [ConfigurationProperty("dataSourceForWebLogin", DefaultValue = "")]
        public string DataSourceForWebLogin
        {
            get { return (string)(base["dataSourceForWebLogin"] ?? string.Empty); }
            set { base["dataSourceForWebLogin"] = value; }
        }

        [ConfigurationProperty("traceHA1Cache", DefaultValue = false)]
        public bool TraceHA1Cache
        {
            get { return (bool)base["traceHA1Cache"]; }
            set { base["traceHA1Cache"] = value; }
        }
    }
}
