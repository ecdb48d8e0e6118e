// Install step of the IIS stand-in (stubs/Microsoft.Web.Administration): what IIS setup records in the
// registry, HKLM\SOFTWARE\Microsoft\InetStp with MajorVersion, MinorVersion and InstallPath (the folder
// holding config\applicationHost.config), which the programs read to know that IIS is there.
//   IISSetup install <inetsrv folder>   records IIS 10.0 installed in that folder
//   IISSetup uninstall                  removes the key (IIS not installed)
using System;
using System.IO;
using Microsoft.Win32;

namespace IISSetup
{
    static class Program
    {
        const string InetStp = @"SOFTWARE\Microsoft\InetStp";

        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "install")
            {
                string folder = Path.GetFullPath(args[1]);
                if (!File.Exists(Path.Combine(folder, "config", "applicationHost.config")))
                {
                    Console.WriteLine("No config/applicationHost.config in " + folder);
                    return 1;
                }
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InetStp))
                {
                    key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
                    key.SetValue("MinorVersion", 0, RegistryValueKind.DWord);
                    key.SetValue("InstallPath", folder);
                }
                Console.WriteLine("IIS 10.0 recorded in " + folder);
                return 0;
            }
            if (args.Length == 1 && args[0] == "uninstall")
            {
                Registry.LocalMachine.DeleteSubKeyTree(InetStp, false);
                Console.WriteLine("IIS removed.");
                return 0;
            }
            Console.WriteLine("Usage: IISSetup install <inetsrv folder> | IISSetup uninstall");
            return 1;
        }
    }
}
