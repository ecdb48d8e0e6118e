/*
 * Adds nothing to NetworkCredential beyond a distinct type, and both constructors pass their
 * arguments unchanged to the matching base constructor.
 */
using System.Net;

namespace ZalviRo.Web.Services.Client
{
    public class BasicAuthenticationNetworkCredential : NetworkCredential
    {
        public BasicAuthenticationNetworkCredential(string userName, string password, string domain)
            : base(userName, password, domain)
        {
        }

        public BasicAuthenticationNetworkCredential(string userName, string password)
            : base(userName, password)
        {
        }
    }
}
