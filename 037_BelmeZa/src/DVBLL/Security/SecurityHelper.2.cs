/*
 * Prepares Windows impersonation for database work. The static constructor loads
 * ZalviRo.Core.Cpp.dll from the ZalviRo subfolder of the install folder and looks up static
 * methods of its SecurityHelper type by reflection; the public methods then call them to grant a
 * SID access to the current process and thread before an identity is duplicated for impersonation.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Configuration.Common;

namespace DVBLL.Security
{
    public class SecurityHelper
    {
        /// <summary>
        /// Any failure loading the assembly, type or methods surfaces as
        /// TypeInitializationException on the first use of this class, and the class stays unusable
        /// afterwards.
        /// </summary>
        static SecurityHelper()
        {
            StaticCtor();
        }
        private static void StaticCtor()
        {
            ISettingsFolders sf = new SettingsFolders();
            string path = Path.Combine(sf.GetRENRINOInstallFolder(), "ZalviRo", "ZalviRo.Core.Cpp.dll");
            
            _zalviroCoreCpp = Assembly.LoadFrom(path);

            Type type = _zalviroCoreCpp.GetType("ZalviRo.Core.Cpp.Security.SecurityHelper");
            _grantAccessOnCurrentProcessAndThreadToUser = type.GetMethod("GrantAccessOnCurrentProcessAndThreadToUser", BindingFlags.Static | BindingFlags.Public);
            _grantAccessOnCurrentProcessAndThreadToSID = type.GetMethod("GrantAccessOnCurrentProcessAndThreadToSID", BindingFlags.Static | BindingFlags.Public);
        }

        private static Assembly _zalviroCoreCpp;
        private static MethodInfo _grantAccessOnCurrentProcessAndThreadToUser;
        private static MethodInfo _grantAccessOnCurrentProcessAndThreadToSID;
        /// <summary>
        /// Returns null unless GlobalData enables impersonation and the identity is a
        /// WindowsIdentity; otherwise grants the user's SID access, then returns a new
        /// WindowsIdentity built from the same token. Needs Application_Start to have created
        /// GlobalData first.
        /// </summary>
        public static WindowsIdentity PrepareForImpersonation(IIdentity identity)
        {
            WindowsIdentity id = null;
            if (BelmeZa.Global.GlobalData.EnableWindowsImpersonationForDatabaseConnections)
            {
                WindowsIdentity windowsIdentity = identity as WindowsIdentity;
                if (windowsIdentity != null)
                {
                    GrantAccessOnCurrentProcessAndThreadToSID(windowsIdentity.User.Value);

                    id = new WindowsIdentity(windowsIdentity.Token);
                }
            }
            return id;
        }
        /// <summary>
        /// A null identity, as PrepareForImpersonation returns when impersonation is off, yields
        /// null instead of an impersonation, so the two calls can be chained unconditionally.
        /// </summary>
        public static IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            return wi == null ? null : new ImpersonateUser().Impersonate(wi);
        }
        public static void GrantAccessOnCurrentProcessAndThreadToSID(string sid)
        {
            _grantAccessOnCurrentProcessAndThreadToSID.Invoke(null, new object[] { sid });
        }
        public static void GrantAccessOnCurrentProcessAndThreadToRequiredUsers()
        {
            GrantAccessOnCurrentProcessAndThreadToSID("S-1-1-0");
        }
    }
}
