// Starts the stand-in MI server (stubs/M3MIServer/MIServer.cs) on 127.0.0.1. The data file and port come
// from the settings M3MIServer.DataFile and M3MIServer.Port (M3MIServer.exe.config).
using System;
using System.Configuration;
using System.Threading;

namespace M3MIServer
{
    static class Host
    {
        static void Main()
        {
            var settings = ConfigurationManager.AppSettings;
            using (var server = new MIServer(settings["M3MIServer.DataFile"], int.Parse(settings["M3MIServer.Port"])))
            {
                server.Start();
                Console.WriteLine("MI server on 127.0.0.1:" + server.Port + ", data " + settings["M3MIServer.DataFile"]);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
