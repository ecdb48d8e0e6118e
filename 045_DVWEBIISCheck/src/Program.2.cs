/*
 * Checks how the local IIS install is set up for authentication and reports the result as the
 * process exit code. It reads the IIS major version from the registry, and for version 7 and above
 * uses ServerManager to test anonymous authentication and the Windows authentication providers.
 * Each passing check clears one bit from a flags value, which is then returned. Exit code -1 means
 * IIS is absent or an error occurred, 0 means version below 7 or both checks passed, and 1, 2 or 3
 * name what is missing. A single command-line argument turns on console messages and a key press
 * pause at start.
 */
using Microsoft.Win32;
using Microsoft.Web.Administration;
using System;
using System.Security.Principal;

namespace DVWEBIISCheck
{
    class Program
    {
        /// <summary>
        /// Bit flags for the missing modes; the exit code is their combination, so 3 means both are
        /// missing.
        /// </summary>
        enum AuthMode
        {
            OK = 0,
            MissWindows = 0x01,
            MissAnonymous = 0x02,
            MissAll = (MissWindows | MissAnonymous)
        }

        static int Main(string[] args)
        {
            // Starts with both bits set, and each check can XOR only its own bit once, so XOR acts
            // as a clear. For example, anonymous enabled but no Windows providers gives 3 ^ 2 = 1.
            AuthMode auth = AuthMode.MissAll;
            bool output = false;
            try
            {
                // Exactly one argument of any value enables output; no arguments or two or more
                // keep the run silent.
                if (args.Length == 1)
                    output = true;

                if (output)
                {
                    Console.WriteLine("Press any key to continue...");
                    Console.ReadKey();
                }

                // A missing InetStp key is taken to mean IIS is not installed.
                RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\InetStp");
                if (rk == null)
                {
                    if (output)
                        Console.WriteLine("IIS is not installed.");
                    return -1;
                }
                // Unboxing expects a DWORD value; if the value is absent or of another type, the
                // cast throws and the outer catch returns -1.
                int MajorVersion = (int)rk.GetValue("MajorVersion");
                rk.Close();
                if (output)
                    Console.WriteLine("IISVersion = " + MajorVersion.ToString());

                

                // IIS 6 and below is not checked
                // IIS 7 and above checks ApplicationHost.config
                if (MajorVersion >= 7)
                {
                    ServerManager mgr = new ServerManager();
                    Configuration IISConfigurationX = mgr.GetAdministrationConfiguration();

                    
                    ConfigurationSection moduleProvidersSection = IISConfigurationX.GetSection("moduleProviders");
                    if (moduleProvidersSection == null)
                    {
                        if (output)
                            Console.WriteLine("Cannot retrieve IIS moduleProviders.");

                    }
                    else
                    { 
                        foreach (ConfigurationElement element in moduleProvidersSection.GetCollection())
                        {
                            string name = (string)element.Attributes["name"].Value;
                        }
                    }
                    Configuration appHostConfigurationX = mgr.GetApplicationHostConfiguration();
                    ConfigurationSection securitySection = null;

                    // Each check has its own try, so a failure leaves only that bit set and the
                    // next check still runs.
                    try
                    {
                        securitySection = appHostConfigurationX.GetSection("system.webServer/security/authentication/anonymousAuthentication");
                        // The bit is cleared only when the section's enabled setting is true.
                        if (Convert.ToBoolean(securitySection["enabled"]))
                        {
                            auth = auth ^ AuthMode.MissAnonymous;
                            if (output)
                                Console.WriteLine("anonymousAuthentication OK.");
                        }
                        else if (output)
                            Console.WriteLine("anonymousAuthentication not set.");

                    }

                    catch (Exception ex)
                    {
                        if (output)
                            Console.WriteLine("anonymousAuthentication not set.");
                        if (output)
                            Console.WriteLine(ex.Message);
                    }
                    try
                    {
                        securitySection = appHostConfigurationX.GetSection("system.webServer/security/authentication/windowsAuthentication");
                        // Windows authentication counts as present when its providers collection
                        // has at least one entry; its enabled setting is not read.
                        ConfigurationElement providers = securitySection.ChildElements["providers"];
                        if (providers.GetCollection().Count != 0)
                        {
                            auth = auth ^ AuthMode.MissWindows;
                            if (output)
                                Console.WriteLine("windowsAuthentication OK.");
                        }
                        else
                        {
                            if (output)
                                Console.WriteLine("windowsAuthentication not set.");
                        }

                    }
                    catch (Exception ex)
                    {
                        if (output)
                            Console.WriteLine("windowsAuthentication not set.");
                        if (output)
                            Console.WriteLine(ex.Message);
                    }
                    mgr.Dispose();
                }//IIS7checks
                else
                {
                    // Versions below 7 return 0, the same code as both modes present.
                    return 0;
                }

            }
            catch (Exception ex)
            {
                if (output)
                    Console.WriteLine("ERROR: " + ex.Message);
                return -1;
            }

            return (int)auth;
        }
    }
}
