using System.IO;
using System.Reflection;
using System.Security.Principal;
using ZalviRo.Core.Cpp.Security;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Configuration.Common;

namespace DVBLL.Security
{
    /// <summary>
    /// Routes process and thread access grants to a method bound by reflection, so this assembly
    /// needs no compile-time reference to ZalviRo.Core.Cpp.dll.
    /// </summary>
    public class SecurityHelper
    {
        private static Assembly              _zalviroCoreCpp;
        private static MethodInfo            _grantAccessOnCurrentProcessAndThreadToSID;

        /// <summary>
        /// Runs once per AppDomain; if the assembly or method cannot be found, the type initializer
        /// fails and every later use of this class throws TypeInitializationException.
        /// </summary>
        static SecurityHelper()
        {
            StaticCtor();
        }

        private static void StaticCtor()
        {
            _zalviroCoreCpp = typeof(ZalviRo.Core.Cpp.Security.SecurityHelper).Assembly; // 117 is built into this library
            _grantAccessOnCurrentProcessAndThreadToSID = _zalviroCoreCpp.GetType("ZalviRo.Core.Cpp.Security.SecurityHelper").GetMethod("GrantAccessOnCurrentProcessAndThreadToSID", BindingFlags.Public | BindingFlags.Static );
        }

        /// <summary>
        /// Returns null for any identity that is not a WindowsIdentity, and grants access only in
        /// that case.
        /// </summary>
        public static WindowsIdentity PrepareForImpersonation(IIdentity identity)
        {
            WindowsIdentity identityToReturn = null;
            WindowsIdentity wi = identity as WindowsIdentity;

            if (wi != null)
            {
                // The grant runs before the token is duplicated, so the impersonated user can
                // already reach this process and thread once impersonation starts.
                GrantAccessOnCurrentProcessAndThreadToSID(wi.User.Value);
                identityToReturn = new WindowsIdentity(wi.Token);
            }

            return identityToReturn;
        }

        /// <summary>
        /// A null identity gives a null result rather than an exception, so callers must check
        /// before disposing.
        /// </summary>
        public static IImpersonatedUser Impersonate(WindowsIdentity wi)
        {
            IImpersonatedUser iuToReturn;

            if (wi != null)
            {
                ImpersonateUserBase iub = new ImpersonateUser();
                iuToReturn = iub.Impersonate(wi);
            }
            else
            {
                iuToReturn = null;
            }

            return iuToReturn;
        }

        /// <remarks>
        /// Makes it possible to impersonate in current thread and process, when the provider and the impersonated user work with different security context.
        /// to avoid "Access Denied" exception when opening the project file or trying to query data from database with impersonated  user.
        /// </remarks>
        /// <param name="sid">S-x-y SID desccription of a group, for which permission will be granted</param>
        public static void GrantAccessOnCurrentProcessAndThreadToSID(string sid)
        {
            // Static method, so the target is null; an exception thrown inside arrives wrapped in
            // TargetInvocationException.
            _grantAccessOnCurrentProcessAndThreadToSID.Invoke(null, new object[] {sid});
        }

        /// <remarks>
        /// see remarks to underlying method
        /// </remarks>
        public static void GrantAccessOnCurrentProcessAndThreadToRequiredUsers()
        {
            // S-1-1-0 is the well-known Everyone SID.
            GrantAccessOnCurrentProcessAndThreadToSID("S-1-1-0");
        }
    }
}
