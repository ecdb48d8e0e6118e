// Stand-in for an SAP system (see ../SapSystem.cs): the program that runs it. The data file is
// the first argument, else the appSettings key "SapStandIn.DataFile".
using System;
using System.Configuration;
using System.Threading;

namespace SapStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["SapStandIn.DataFile"];
            var system = new SapSystem(dataFile);
            system.Log += line => Console.WriteLine(line);
            system.Start();
            Console.WriteLine("SAP stand-in system " + system.SystemNumber.ToString("00") + " on 127.0.0.1:" + system.Port + " serving " + dataFile);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
