/*
 * Wraps Win32 logon and token calls to impersonate another Windows account, and reads the identity
 * of the current thread. ImpersonateUser calls LogonUser, duplicates the resulting token at the
 * requested impersonation level, and starts impersonation with the duplicate. The caller keeps the
 * returned context and must undo it to revert. The raw handles from LogonUser and DuplicateToken
 * are closed in a finally block after the WindowsIdentity has been built.
 * IsRunningUnderWellKnownSID and GetCurrentUserName only read the current identity.
 */
using ZalviRo.dordelix.Strings;
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Principal;
using System.Security.Permissions;

namespace ZalviRo.dordelix.Security.Principal
{
    public static class Helper
    {
        /// <summary>
        /// Passed as dwLogonProvider so the system picks its standard logon provider.
        /// </summary>
        const int LOGON32_PROVIDER_DEFAULT = 0;
        public const int LOGON32_LOGON_NETWORK = 3;
        public const int LOGON32_LOGON_INTERACTIVE = 2;
        /// <summary>
        /// This is the default logon type of ImpersonateUser. Under Win32 LogonUser, it keeps the
        /// local identity and uses the supplied credentials only for outbound network access.
        /// </summary>
        public const int LOGON32_LOGON_NEW_CREDENTIALS = 9;

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string pszUsername, string pszDomain, string pszPassword, int dwLogonType, int dwLogonProvider, ref IntPtr phToken);

        /// <summary>
        /// Used to free tokens and prevent memory leaks after impersonation
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public extern static bool CloseHandle(IntPtr handle);

        /// <summary>
        /// http://www.codeproject.com/KB/cs/dotnetimpersonation.aspx
        /// Token information is not modified.
        /// SecurityImpersonation:
        ///     The server process can impersonate the client's security context on its local system. The server cannot impersonate the client on remote systems.
        /// </summary>
        /// <param name="ExistingTokenHandle"></param>
        /// <param name="SECURITY_IMPERSONATION_LEVEL"></param>
        /// <param name="DuplicateTokenHandle"></param>
        /// <returns></returns>
        [DllImport("advapi32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public extern static bool DuplicateToken(IntPtr ExistingTokenHandle,
            int SECURITY_IMPERSONATION_LEVEL, ref IntPtr DuplicateTokenHandle);

        /// <summary>
        /// Values are cast to int for DuplicateToken. ImpersonateUser defaults to
        /// SecurityImpersonation, which is 2.
        /// </summary>
        public enum SECURITY_IMPERSONATION_LEVEL : int
        {
            SecurityAnonymous = 0,
            SecurityIdentification = 1,
            SecurityImpersonation = 2,
            SecurityDelegation = 3
        }

        public static System.Security.Principal.WindowsImpersonationContext ImpersonateUser(string sUsername, string sDomain, string sPassword,
            int logonType = LOGON32_LOGON_NEW_CREDENTIALS,
            SECURITY_IMPERSONATION_LEVEL securityImpersonationLevel = SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation)
        {

            IntPtr tokenHandle = new IntPtr(0);
            IntPtr dupeTokenHandle = new IntPtr(0);
            tokenHandle = IntPtr.Zero;
            dupeTokenHandle = IntPtr.Zero;

            // An empty or whitespace domain is replaced by the local machine name, so the account
            // is looked up as a local one.
            if (sDomain.IsNullOrWhiteSpace())
                sDomain = System.Environment.MachineName;


            try
            {
                string s = null;
                // GetLastWin32Error is meaningful here because the import declares SetLastError =
                // true.
                if (false == LogonUser(sUsername, sDomain, sPassword, logonType, LOGON32_PROVIDER_DEFAULT, ref tokenHandle))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                s += "Before impersonation: " + WindowsIdentity.GetCurrent().Name + "\r\n";

                // Use the token handle returned by LogonUser
                if (false == DuplicateToken(tokenHandle, (int)securityImpersonationLevel, ref dupeTokenHandle))
                {
                    // The error code is read before CloseHandle, because that call may overwrite
                    // the last error.
                    int x = Marshal.GetLastWin32Error();
                    CloseHandle(tokenHandle);
                    // Zeroing the handle keeps the finally block from closing it a second time.
                    tokenHandle = IntPtr.Zero;
                    throw new Win32Exception(x);
                }

                // Impersonate switches the current thread to the identity built from the
                // duplicated token and returns the context that reverts it.
                System.Security.Principal.WindowsImpersonationContext impersonatedUser = new System.Security.Principal.WindowsIdentity(dupeTokenHandle).Impersonate();

                s += "after impersonation: " + WindowsIdentity.GetCurrent().Name + "\r\n";

                return impersonatedUser;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // A handle still at IntPtr.Zero was never opened or was already closed, so it is
                // skipped.
                if (tokenHandle != IntPtr.Zero)
                    CloseHandle(tokenHandle);
                if (dupeTokenHandle != IntPtr.Zero)
                    CloseHandle(dupeTokenHandle);
            } // end try-catch-finally
        } // WindowsImpersonationContext ImpersonateUser

        /// <summary>
        /// Compares SID strings. For example, passing LocalSystemSid returns true when the thread
        /// runs as the local system account. The domain SID is passed as null.
        /// </summary>
        public static bool IsRunningUnderWellKnownSID(WellKnownSidType sidType)
        {
            var sysSid = System.Security.Principal.WindowsIdentity.GetCurrent().User.ToString();
            var serviceSid = new System.Security.Principal.SecurityIdentifier(sidType, null).ToString();
            if (sysSid == serviceSid)
                return true;
            else
                return false;
        }

        /// <summary>
        /// http://stackoverflow.com/questions/1196205/real-username-of-asp-net-thread
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentUserName()
        {
            // Name is the account name of the current thread's identity, whether impersonated or
            // not.
            System.Security.Principal.WindowsIdentity executor = System.Security.Principal.WindowsIdentity.GetCurrent();
            return executor.Name;
        }

    } // class Helper
} // namespace
