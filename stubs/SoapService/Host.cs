// Stand-in for the web server (IIS, or nginx + fastcgi-mono-server4) that serves the portal's .asmx
// web services: ASP.NET is hosted in this process (System.Web.Hosting.ApplicationHost) over an
// HttpListener on 127.0.0.1, with the folder of this program as the site. ASP.NET itself compiles
// the .asmx files, answers ?WSDL and runs the SOAP calls.
// Start: mono SoapService.exe [port]   (default 8731)   ->  http://127.0.0.1:<port>/Sales.asmx
using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace SoapService
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string site = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", site);
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("Serving " + site + " on http://127.0.0.1:" + port + "/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    var body = new MemoryStream();
                    context.Request.InputStream.CopyTo(body);
                    var response = new Response();
                    host.Process(context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'),
                        context.Request.HttpMethod, context.Request.ContentType, context.Request.Headers["SOAPAction"],
                        port, body.ToArray(), response);
                    context.Response.StatusCode = response.Status;
                    if (response.ContentType != null)
                        context.Response.ContentType = response.ContentType;
                    byte[] bytes = response.Body.ToArray();
                    context.Response.ContentLength64 = bytes.Length;
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }
    }

    /// <summary>Lives in the ASP.NET application domain and runs one request there.</summary>
    public class AspNetHost : MarshalByRefObject
    {
        public void Process(string page, string query, string verb, string contentType, string soapAction, int port, byte[] body, Response response)
        {
            var request = new Request(page, query, verb, contentType, soapAction, port, body, response);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>The answer, gathered across the application domains.</summary>
    public class Response : MarshalByRefObject
    {
        public int Status = 200;
        public string ContentType;
        public MemoryStream Body = new MemoryStream();

        public void SetStatus(int status) { Status = status; }
        public void SetContentType(string contentType) { ContentType = contentType; }
        public void Write(byte[] data) { Body.Write(data, 0, data.Length); }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    internal class Request : SimpleWorkerRequest
    {
        private readonly string verb, contentType, soapAction;
        private readonly int port;
        private readonly byte[] body;
        private readonly Response response;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);

        public Request(string page, string query, string verb, string contentType, string soapAction, int port, byte[] body, Response response)
            : base(page, query, TextWriter.Null)
        {
            this.port = port;
            this.verb = verb;
            this.contentType = contentType;
            this.soapAction = soapAction;
            this.body = body;
            this.response = response;
        }

        public override string GetHttpVerbName() { return verb; }

        public override string GetKnownRequestHeader(int index)
        {
            if (index == HeaderContentType) return contentType;
            if (index == HeaderContentLength) return body.Length.ToString();
            if (index == HeaderHost) return "127.0.0.1:" + port;
            return null;
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return string.Equals(name, "SOAPAction", StringComparison.OrdinalIgnoreCase) ? soapAction : null;
        }

        public override int GetLocalPort() { return port; }

        public override string GetServerName() { return "127.0.0.1"; }

        public override byte[] GetPreloadedEntityBody() { return body; }

        public override bool IsEntireEntityBodyIsPreloaded() { return true; }

        public override void SendStatus(int statusCode, string statusDescription) { response.SetStatus(statusCode); }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderContentType) response.SetContentType(value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            var copy = new byte[length];
            Array.Copy(data, copy, length);
            response.Write(copy);
        }

        public override void EndOfRequest() { Done.Set(); }
    }
}
