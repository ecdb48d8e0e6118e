// Stands in for nothing itself: the HttpListener the HTTP stand-ins (stubs/CloudStorageService,
// stubs/OIDCProvider, stubs/PowerBIService, stubs/SubscriptionSite) answer on, on 127.0.0.1 at the
// port given or a free one. Each request goes to Handle, on the listening thread, until Dispose.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Stubs
{
    public abstract class LocalHttpServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public int Port { get; }

        /// <summary>Takes the port given, or a free one for 0; Start listens on it.</summary>
        protected LocalHttpServer(int port)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
        }

        protected void Start()
        {
            _listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public virtual void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }
                Handle(context);
            }
        }

        protected abstract void Handle(HttpListenerContext context);
    }
}
