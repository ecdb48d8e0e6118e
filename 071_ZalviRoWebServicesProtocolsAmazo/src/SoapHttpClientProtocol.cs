using System;
using System.Collections.Generic;
using System.Net;

namespace ZalviRo.Web.Services.Protocols
{
    /// <summary>
    /// Base class of the proxies that 031 generates at run time (ServicesDescription puts it in
    /// place of System.Web.Services.Protocols.SoapHttpClientProtocol): adds the HTTP headers set
    /// with SetHttpHeader (e.g. a preset Basic Authorization) to every request.
    /// </summary>
    public class SoapHttpClientProtocol : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private Dictionary<string, string> httpHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public void SetHttpHeader(string name, string value)
        {
            httpHeaders[name] = value;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            foreach (var header in httpHeaders)
                request.Headers[header.Key] = header.Value;
            return request;
        }
    }
}
