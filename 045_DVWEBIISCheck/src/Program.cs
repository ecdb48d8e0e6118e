/*
 * Reports, as the process exit code, whether anonymous and Windows authentication are set up in
 * the IIS server configuration. Main reads the IIS major version from the registry and skips the
 * check below version 7. Otherwise it opens the applicationHost configuration through
 * ServerManager and tests the two authentication sections in turn. Each passing test clears one
 * bit of a result that starts with both bits set, so the exit code is whatever remains; -1 means
 * IIS is absent or an unexpected error occurred.
 */
using System;
using Microsoft.Web.Administration;

//-----------------------------------------------------------------------------
namespace DVWEBIISCheck
{
    class Program
    {

        //---------------------------------------------------------------------
        // Based on the specification, this utility will return:
        // 0 = authentication configured on IIS 6.0 or >= IIS 7.0 and Windows and Anonymous Authentication is enabled
        // 1 = IIS 6.0 or >= IIS 7.0 and Windows is not enabled for authentication
        // 2 = IIS 6.0 or >= IIS 7.0 and Anonymous is restricted
        // 3 = IIS 6.0 or >= IIS 7.0 and neither Windows nor Anonymous is enabled
        enum AuthMode
        {
            /// <summary>
            /// The values act as bit flags: MissAll is MissWindows and MissAnonymous combined, so
            /// each check can clear its own bit independently with XOR.
            /// </summary>
            OK = 0x00,
            MissWindows = 0x01,
            MissAnonymous = 0x02,
            MissAll = 0x03
        }

        //---------------------------------------------------------------------
        static int Main(string[] args)
        {
            ServerManager serverManager = null;
            // Starting from MissAll means a check that fails or throws simply leaves its bit set.
            AuthMode result = AuthMode.MissAll;
            bool verbose = false;

            try
            {
                // Exactly one argument, of any value, turns on verbose output; no arguments or two
                // or more leave it off.
                if (args.Length == 1) verbose = true;
                if (verbose == true)
                {
                    // In verbose mode the program waits for a key press before doing any work.
                    Console.WriteLine("Press any key to continue...");
                    Console.ReadKey();
                }

                Microsoft.Win32.RegistryKey IISKey =
                    Microsoft.Win32.Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\InetStp");

                // A missing InetStp key is treated as IIS not being installed.
                if (IISKey == null)
                {
                    if (verbose == true) Console.WriteLine("IIS is not installed.");
                    return (-1);
                }

                // The registry value is unboxed straight to int, so a missing or non-integer
                // MajorVersion throws and the outer catch returns -1.
                int IISVersion = (int)IISKey.GetValue("MajorVersion");
                IISKey.Close();

                if (verbose == true) Console.WriteLine("IISVersion = " + IISVersion);
                // Versions below 7 report 0 without inspecting any authentication settings.
                if (IISVersion < 7)
                {
                    return 0;
                }

                serverManager = new Microsoft.Web.Administration.ServerManager();
                Microsoft.Web.Administration.ConfigurationSection moduleProviders =
                    serverManager.GetAdministrationConfiguration().GetSection("moduleProviders");
                if (moduleProviders == null)
                {
                    if (verbose == true) Console.WriteLine("Cannot retrieve IIS moduleProviders.");
                }
                else
                {
                    foreach (ConfigurationElement ce in moduleProviders.GetCollection())
                    {
                        string providerName = (string)ce.Attributes["name"].Value;
                    }
                }

                ConfigurationSection sectionAnonAuthentication;
                ConfigurationSection sectionWinAuthentication;

                Configuration config = serverManager.GetApplicationHostConfiguration();
                try
                {
                    sectionAnonAuthentication =
                        config.GetSection(
                        "system.webServer/security/authentication/anonymousAuthentication");
                    // The bit is cleared only when the section's enabled setting is true.
                    if (Convert.ToBoolean(sectionAnonAuthentication["enabled"]))
                    {
                        // XOR only clears here because the bit is known to be set, as each bit is
                        // toggled at most once per run.
                        result ^= AuthMode.MissAnonymous;
                        if (verbose == true) Console.WriteLine("anonymousAuthentication OK.");
                    }
                    else
                    {
                        if (verbose == true) Console.WriteLine("anonymousAuthentication not set.");
                    }
                }
                catch (Exception e)
                {
                    // Any exception reading this section leaves the MissAnonymous bit set and lets
                    // the Windows check still run.
                    if (verbose == true) Console.WriteLine("anonymousAuthentication not set.");
                    if (verbose == true) Console.WriteLine(e.Message);
                }

                try
                {
                    sectionWinAuthentication =
                        config.GetSection(
                        "system.webServer/security/authentication/windowsAuthentication");

                    // The Windows test counts the entries in the providers collection rather than
                    // reading an enabled attribute.
                    ConfigurationElement ce = sectionWinAuthentication.ChildElements["providers"];
                    ConfigurationElementCollection cec = ce.GetCollection();
                    if (cec.Count != 0)
                    {
                        // For example, anonymous enabled gives 3 ^ 2 = 1; then a non-empty
                        // provider list gives 1 ^ 1 = 0, which is OK.
                        result ^= AuthMode.MissWindows;
                        if (verbose == true) Console.WriteLine("windowsAuthentication OK.");
                    }
                    else
                    {
                        if (verbose == true) Console.WriteLine("windowsAuthentication not set.");
                    }
                }
                catch (Exception e)
                {
                    if (verbose == true) Console.WriteLine("windowsAuthentication not set.");
                    if (verbose == true) Console.WriteLine(e.Message);
                }
                serverManager.Dispose();
            }
            catch (Exception e)
            {
                // Errors outside the two per-section handlers, such as registry or ServerManager
                // failures, end here and yield -1.
                if (verbose == true) Console.WriteLine("ERROR: " + e.Message);
                return (-1);
            }
            return (int)result;
        }
    }
}
