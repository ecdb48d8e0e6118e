using System.Configuration;
using ZalviRo.Configuration;

namespace BelmeZa.Web.Protocol.Http
{
    /// <summary>
    /// Extends the base authentication section with the web-login data source and a switch for HA1
    /// cache tracing.
    /// </summary>
    public class CnDODataCustomAuthenticationSection : ZalviRo.Web.Protocol.Http.CustomAuthenticationSection
    {
        /// <summary>
        /// Gets or sets the data source used for web login.
        /// </summary>
        /// <value>The data source used for web login.</value>
        [ConfigurationProperty("dataSourceForWebLogin", DefaultValue = "")]
        public string DataSourceForWebLogin
        {
            // Callers never get null here, even when the attribute is absent.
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
