/*
 * Two helpers around an ERPConnect R3Connection. AutoReconnect closes and reopens the connection
 * when it is disposed, so a using block ends with a fresh session. Helpers.RegisterComponents does
 * one-time, thread-safe setup under a lock: the post-processing check and the library licence.
 */
using System;
using ZalviRo.dordelix.Strings;
using ERPConnect.Utils;
using System.Runtime.CompilerServices;

namespace ZalviRo.Sap.ERPconnect
{
    public class AutoReconnect : IDisposable
    {
        private ERPConnect.R3Connection r3Connection;
        public AutoReconnect(ERPConnect.R3Connection r3Connection)
        {
            this.r3Connection = r3Connection;
        }
        /// <summary>
        /// Any failure in Close or Open is swallowed, so disposing never throws, and the connection
        /// may be left closed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                r3Connection.Close();
                r3Connection.Open();
            }
            catch (Exception)
            {
            }
        }
    }

    public static class Helpers
    {
        private static bool componentsRegistered = false;
        private static object syncObj = new object();

        /// <summary>
        /// Registers the components.
        /// </summary>
        public static void RegisterComponents()
        {
            lock (Helpers.syncObj)
            {
                bool flag = !Helpers.componentsRegistered;
                // The flag is set only after both calls succeed, so if either one throws, a later
                // call repeats the whole registration.
                if (flag)
                {
                    smartassembly.Helper.CheckCurrentAssemblyIsSmartAssemblied();
                    ERPConnect.LIC.SetLic("YOUR_ERPCONNECT_LICENSE_KEY");
                    Helpers.componentsRegistered = true;
                }
            }
        }
    }
}
