/*
 * Finds two static grant-access methods by reflection once, in the static constructor, and calls
 * them to give a SID access to the current process and a thread. PrepareForImpersonation grants
 * the user's SID that access and returns a copy of the identity made from its token, and
 * Impersonate turns that copy into an impersonated user. The remaining public methods grant a
 * fixed SID on the current thread or on a given thread id.
 */
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Security.Principal;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Security.Principal;

namespace DVBLL.Security
{
    public class SecurityHelper
    {
        static Assembly _zalviroCoreCpp;
        static MethodInfo _grantAccessOnCurrentProcessAndThreadToSID;
        static MethodInfo _grantAccessOnProcessAndThreadToSID;

        static SecurityHelper()
        {
            StaticCtor();
        }

        private static void StaticCtor()
        {
            _zalviroCoreCpp = typeof(ZalviRo.Core.Cpp.Security.SecurityHelper).Assembly; // 117 is built into the library

            var type = _zalviroCoreCpp.GetType("ZalviRo.Core.Cpp.Security.SecurityHelper");

            _grantAccessOnCurrentProcessAndThreadToSID = type.GetMethod("GrantAccessOnCurrentProcessAndThreadToSID", BindingFlags.Public | BindingFlags.Static);
            _grantAccessOnProcessAndThreadToSID = type.GetMethod("GrantAccessOnProcessAndThreadToSID", BindingFlags.Public | BindingFlags.Static);
        }

        public static WindowsIdentity PrepareForImpersonation(IIdentity identity)
        {
            WindowsIdentity result = null;

            // The result stays null when this setting is off or the identity is not a
            // WindowsIdentity.
            if(BelmeZa.Global.GlobalData.EnableWindowsImpersonationForDatabaseConnections)
            {
                WindowsIdentity wi = identity as WindowsIdentity;

                if (wi != null)
                {
                    GrantAccessOnCurrentProcessAndCurrentThreadToSID(wi.User.Value);

                    // Access is granted first, then a new identity is built from the same token.
                    result = new WindowsIdentity(wi.Token);
                }
            }

            return result;
        }

        public static IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            IImpersonatedUser result;

            // A null identity, as PrepareForImpersonation returns when impersonation is off, gives
            // back null.
            if (wi != null)
            {
                result = new ImpersonateUser().Impersonate(wi);
            }
            else
            {
                result = null;
            }

            return result;
        }

        private static void GrantAccessOnCurrentProcessAndCurrentThreadToSID(string sid)
        {
            // The target is null because the method is static, and exceptions it throws arrive
            // wrapped in TargetInvocationException.
            _grantAccessOnCurrentProcessAndThreadToSID.Invoke(null, new object[] { sid });
        }

        private static void GrantAccessOnCurrentProcessAndThreadToSID(string sid, int threadId)
        {
            // Pairs the current process id with the caller's thread id.
            var processId = Process.GetCurrentProcess().Id;

            _grantAccessOnProcessAndThreadToSID.Invoke(null, new object[] { sid, processId, threadId });
        }

        public static void GrantAccessOnCurrentProcessAndThreadToRequiredUsers()
        {
            GrantAccessOnCurrentProcessAndCurrentThreadToSID("S-1-1-0");
        }

        public static void GrantAccessOnCurrentProcessAndThreadToRequiredUsers(int threadId)
        {
            GrantAccessOnCurrentProcessAndThreadToSID("S-1-1-0", threadId);
        }
    }
}
