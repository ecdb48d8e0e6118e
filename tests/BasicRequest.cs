using System;
using System.IO;

namespace Backend.Tests
{
    /// <summary>A request of a site's page with Basic credentials, which 034's authentication module reads.</summary>
    internal class BasicRequest : System.Web.Hosting.SimpleWorkerRequest
    {
        readonly string credentials;

        public BasicRequest(string page, string credentials) : base(page, "", new StringWriter())
        {
            this.credentials = credentials;
        }

        public override string GetKnownRequestHeader(int index)
        {
            return index == HeaderAuthorization ? "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(credentials)) : base.GetKnownRequestHeader(index);
        }
    }
}
