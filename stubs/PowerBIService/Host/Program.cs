// Starts the stand-in Power BI service (stubs/PowerBIService, with the Azure AD sign-in stand-in on the same
// port) on 127.0.0.1, where the portal's web.config and the driver's ddiPowerBI.ini look for it. Settings of
// PowerBIService.exe.config: PowerBIService.Port (or the first argument), PowerBIService.Users (user:password;...),
// PowerBIService.Groups (workspaces; ...), PowerBIService.ApproveDeviceSignInsAs (a user of Users: each device
// code is approved for him as it is asked; empty: none is, the device sign-in then waits). It prints each call
// it answers, with the rows a push carries.
using System;
using System.Configuration;
using System.Threading;

namespace PowerBIServiceHost
{
    static class Host
    {
        static void Main(string[] args)
        {
            var settings = ConfigurationManager.AppSettings;
            using (var service = new Stubs.PowerBIService.PowerBIService(int.Parse(args.Length > 0 ? args[0] : settings["PowerBIService.Port"])))
            {
                foreach (string user in List(settings["PowerBIService.Users"]))
                    service.SignIn.AddUser(user.Split(':')[0], user.Substring(user.IndexOf(':') + 1));
                foreach (string group in List(settings["PowerBIService.Groups"]))
                    Console.WriteLine("Group " + group + ": " + service.AddGroup(group));
                string approver = settings["PowerBIService.ApproveDeviceSignInsAs"];
                service.SignIn.ApproveDevicesAs = string.IsNullOrWhiteSpace(approver) ? null : approver.Trim();
                service.Log += line => Console.WriteLine(line);
                Console.WriteLine("Power BI service on " + service.ApiUrl + ", sign-in on " + service.AuthorityUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        static string[] List(string setting)
        {
            return (setting ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
