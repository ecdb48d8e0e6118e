using System;
using DVBLL.Web.Protocol.Http;

namespace DVWEB
{
    public partial class Global
    {
        /// <summary>The site's login cookies as the business layer reads them; a session holds one from its start.</summary>
        [Serializable]
        public class PropertiesForCustomAuthentication : IDVWEBPropertiesForCustomAuthentication
        {
            public string DWCookie_UID { get { return DWCookie.UID; } }
            public string DWCookie_PWD { get { return DWCookie.PWD; } }
        }
    }
}
