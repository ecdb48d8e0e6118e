// Starts the stand-in OpenID Connect provider (stubs/OIDCProvider) on 127.0.0.1, where the portal's web.config
// (oauth2_* settings) looks for it. Settings of OIDCProvider.exe.config: OIDCProvider.Port (or the first
// argument), OIDCProvider.Users (user:password;...), OIDCProvider.Clients (client ids; ...).
using System;
using System.Configuration;
using System.Threading;

namespace OIDCProviderHost
{
    static class Host
    {
        static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            using (var provider = new Stubs.OIDCProvider.OIDCProvider(int.Parse(args.Length > 0 ? args[0] : settings["OIDCProvider.Port"])))
            {
                foreach (string user in List(settings["OIDCProvider.Users"]))
                    provider.AddUser(user.Split(':')[0], user.Substring(user.IndexOf(':') + 1));
                foreach (string client in List(settings["OIDCProvider.Clients"]))
                    provider.AddClient(client);
                Console.WriteLine("OpenID Connect provider on " + provider.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static string[] List(string setting)
        {
            return (setting ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
