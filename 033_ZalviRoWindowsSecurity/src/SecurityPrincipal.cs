/*
 * Names a Windows account as a domain and user pair, and can log that account on with a password.
 * Impersonate logs on, duplicates the token at the requested impersonation level and starts
 * impersonating through a WindowsIdentity. The context is kept in _impersonated until Revert or
 * Dispose undoes it. TryLogon only checks the credentials and keeps no state.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security.Principal;

namespace ZalviRo.Windows.Security
{
    /// <summary>
    /// Passed to DuplicateToken as its integer value, starting at 0 for Anonymous.
    /// </summary>
    public enum ImpersonationLevel
    {
        Anonymous,
        Identification,
        Impersonation,
        Delegation
    }

    /// <summary>
    /// The numeric values are passed directly to LogonUser as the logon type; 5 is followed by
    /// Unlock at 7.
    /// </summary>
    public enum LogonType
    {
        Interactive = 2,
        Network,
        Batch,
        Service,
        Unlock = 7,
        NetworkClearText,
        NewCredentials
    }

    public class SecurityPrincipal : IDisposable
    {
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LogonUser(String lpszUsername, String lpszDomain, String lpszPassword, Int32 dwLogonType, Int32 dwLogonProvider, ref IntPtr phToken);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool DuplicateToken(IntPtr ExistingTokenHandle, ImpersonationLevel ImpersonationLevel, ref IntPtr DuplicateTokenHandle);

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool CloseHandle(IntPtr hToken);

        /// <summary>
        /// Set by Impersonate and cleared by Revert; null while no impersonation is active.
        /// </summary>
        private WindowsImpersonationContext _impersonated = null;

        public String User { get; private set; }
        public String Domain { get; private set; }

        public SecurityPrincipal(String domain, String user)
        {
            Domain = domain;
            User = user;
        }

        public override string ToString()
        {
            return Domain + "\\" + User;
        }

        private IntPtr Logon(String password, LogonType logonType)
        {
            IntPtr ptr = IntPtr.Zero;
            // Logon provider 0 selects the default provider. The returned token handle must be
            // closed by the caller.
            if (!LogonUser(User, Domain, password, (int)logonType, 0, ref ptr))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return ptr;
        }


        /// <summary>
        /// Returns 0 when the logon succeeds, else its Win32 error, instead of throwing. The handle is
        /// closed straight away, so this only checks the credentials.
        /// </summary>
        public int TryLogon(String password, LogonType logonType)
        {
            IntPtr ptr = IntPtr.Zero;
            bool ok = LogonUser(User, Domain, password, (int)logonType, 0, ref ptr);
            int err = ok ? 0 : Marshal.GetLastWin32Error();
            CloseHandle(ptr);
            return err;
        }


        public void Impersonate(String password)
        {
            Impersonate(password, LogonType.Interactive, ImpersonationLevel.Impersonation);
        }


        public void Impersonate(String password, LogonType logonType)
        {
            Impersonate(password, logonType, ImpersonationLevel.Impersonation);
        }


        public void Impersonate(String password, ImpersonationLevel level)
        {
            Impersonate(password, LogonType.Interactive, level);
        }


        /// <summary>
        /// Both token handles are closed in finally blocks, so they are released on success and on
        /// every failure path.
        /// </summary>
        public void Impersonate(String password, LogonType logonType, ImpersonationLevel level)
        {
            IntPtr t1 = Logon(password, logonType);
            try
            {
                IntPtr t2 = IntPtr.Zero;
                if (!DuplicateToken(t1, level, ref t2))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
                try
                {
                    WindowsIdentity identity = new WindowsIdentity(t2);
                    // Impersonation stays active after this method returns, until Revert is
                    // called.
                    _impersonated = identity.Impersonate();
                }
                finally
                {
                    CloseHandle(t2);
                }
            }
            finally
            {
                CloseHandle(t1);
            }
        }


        public void Revert()
        {
            if (null != _impersonated)
            {
                // Clearing the field afterwards makes later Revert calls do nothing.
                _impersonated.Undo();
                _impersonated = null;
            }
        }


        /// <summary>
        /// Implemented explicitly, so it runs only through an IDisposable reference or a using
        /// block.
        /// </summary>
        void IDisposable.Dispose()
        {
            Revert();
        }
    }

}
