// Stand-in for the report engine's chgpwd.exe, the program the portal's password control (ChangePwdControl)
// runs to change the signed-in user's password: chgpwd <user> <old password> <new password>.
// It does that work over the Driver service (070's client): checks the old password of the user of the
// default company and stores the new one, as the service holds passwords. A new password shorter than
// MinPasswordLength (appSettings of chgpwd.exe.config; 6 when absent) is refused.
// Exit code 0: changed; 1: refused, the reason on the standard output (what the control shows).
using System;
using System.Configuration;
using DVBLL;
using ZalviRo.Driver.Interop.Secure;

namespace ChgPwd
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("usage: chgpwd <user> <old password> <new password>");
                return 1;
            }
            string user = args[0], oldPwd = args[1], newPwd = args[2];
            int minLength;
            if (!int.TryParse(ConfigurationManager.AppSettings["MinPasswordLength"], out minLength))
                minLength = 6;
            if (newPwd.Length < minLength)
            {
                Console.WriteLine("The new password is too short: it must hold at least {0} characters.", minLength);
                return 1;
            }
            try
            {
                using (var users = new ZalviroUsersManagement())
                {
                    // a connection of its own (the service answers no call made without one)
                    users.InitConnection(DVSecurity.BuildDVUser(DVSecurity.AuthMode.ZALVIRO, user), Guid.NewGuid().ToString("N"));
                    IZalviRoUser found = users.GetUser(string.Empty, user);
                    if (found == null || found.UserPwd != oldPwd)
                    {
                        Console.WriteLine("The user name or the password is not valid.");
                        return 1;
                    }
                    users.UpdateUser(string.Empty, user, user, found.UserLastName, newPwd, found.IsActive, found.IsCal, found.IsWebBuilderUser);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return 1;
            }
            return 0;
        }
    }
}
