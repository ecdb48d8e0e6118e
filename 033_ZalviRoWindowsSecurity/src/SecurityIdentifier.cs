/*
 * Wraps a Windows security identifier held in unmanaged memory and caches its string form.
 * Instances come from a SID string, from an account name looked up with LookupAccountName, or
 * internally from an existing SID pointer. They can map the SID back to a domain and user, and can
 * add or remove LSA account rights through a policy handle that each call opens and closes.
 * Equality and hashing use only the cached string, so they never touch the pointer. Dispose frees
 * the pointer only when the instance owns it.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Text;

namespace ZalviRo.Windows.Security
{
    public class SecurityIdentifier : IDisposable
    {
        /// <summary>
        /// Win32 error returned by the sizing call of a two-step lookup when the caller passed a
        /// buffer that is too small; it is the expected outcome of the first call.
        /// </summary>
        private const uint ERROR_INSUFFICIENT_BUFFER = 122;

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool ConvertSidToStringSid(IntPtr pSid, out IntPtr pStringSid);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool ConvertStringSidToSid(String stringSid, out IntPtr ptrSid);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool IsValidSid(IntPtr pSid);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern uint GetLengthSid(IntPtr pSid);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LookupAccountName(String systemName, String accountName, IntPtr pSid, ref uint nSidLength, StringBuilder sbDomainName, ref uint nDomainNameLength, out SID_NAME_USE eUse);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool LookupAccountSid(String systemName, IntPtr pSid, StringBuilder sbUserName, ref uint nUserName, StringBuilder sbDomainName, ref uint nDomainName, out SID_NAME_USE eUse);

        [DllImport("advapi32.dll")]
        static extern int LsaNtStatusToWinError(int status);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int LsaOpenPolicy(ref LSA_UNICODE_STRING SystemName, ref LSA_OBJECT_ATTRIBUTES ObjectAttributes, uint DesiredAccess, out IntPtr PolicyHandle);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int LsaAddAccountRights(IntPtr PolicyHandle, IntPtr AccountSid, LSA_UNICODE_STRING[] UserRights, int CountOfRights);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode)]
        static extern int LsaRemoveAccountRights(IntPtr PolicyHandle, IntPtr AccountSid, [MarshalAs(UnmanagedType.U1)] bool AllRights, LSA_UNICODE_STRING[] UserRights, int CountOfRights);

        [DllImport("advapi32.dll")]
        static extern int LsaClose(IntPtr ObjectHandle);

        /// <summary>
        /// Passed to LsaOpenPolicy all zeroed, with only the fields set in OpenPolicy.
        /// </summary>
        private struct LSA_OBJECT_ATTRIBUTES
        {
            public uint Length;
            public IntPtr RootDirectory;
            public LSA_UNICODE_STRING ObjectName;
            public uint Attributes;
            public IntPtr SecurityDescriptor;
            public IntPtr SecurityQualityOfService;
        }

        /// <summary>
        /// Length and MaximumLength count bytes, not characters.
        /// </summary>
        private struct LSA_UNICODE_STRING
        {
            public ushort Length;
            public ushort MaximumLength;
            public IntPtr Buffer;
        }

        private enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer
        }

        /// <summary>
        /// True when this instance owns _ptr and must free it in Dispose.
        /// </summary>
        private bool _dispose;
        private String _str;
        private uint _len;
        /// <summary>
        /// Stays IntPtr.Zero after Dispose, but _str keeps the string form.
        /// </summary>
        internal IntPtr _ptr = IntPtr.Zero;

        public uint Length
        {
            get { return _len; }
        }

        public SecurityIdentifier(String sid)
        {
            _str = sid;
            // The API allocates the SID, so this instance owns it and sets _dispose.
            if (!ConvertStringSidToSid(_str, out _ptr))
            {
                // Frees any buffer left behind by a failed conversion before throwing.
                if (IntPtr.Zero != _ptr)
                {
                    MarshalEx.LocalFree(_ptr);
                }
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            _len = GetLengthSid(_ptr);
            _dispose = true;
        }

        /// <summary>
        /// autoDelete decides whether Dispose frees pSid; pass false when the caller keeps
        /// ownership.
        /// </summary>
        internal SecurityIdentifier(IntPtr pSid, bool autoDelete)
        {
            if (!IsValidSid(pSid))
            {
                throw new SecurityIdentifierInvalidException();
            }
            IntPtr str = IntPtr.Zero;
            // The string form is made once here, so ToString and the equality members need no
            // later native calls.
            if (!ConvertSidToStringSid(pSid, out str))
            {
                if (IntPtr.Zero != str)
                {
                    MarshalEx.LocalFree(str);
                }
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            try
            {
                _str = Marshal.PtrToStringAuto(str);
            }
            finally
            {
                // The string buffer is freed even if copying it to a managed string throws.
                MarshalEx.LocalFree(str);
            }
            _ptr = pSid;
            _len = GetLengthSid(_ptr);
            _dispose = autoDelete;
        }

        public static SecurityIdentifier LookupAccountName(SecurityPrincipal principal)
        {
            return LookupAccountName(principal.ToString());
        }

        /// <summary>
        /// The lookup runs twice: first with a null SID and a zero length to learn the needed size,
        /// then with a buffer of that size.
        /// </summary>
        public static SecurityIdentifier LookupAccountName(String principal)
        {
            IntPtr sid = IntPtr.Zero;
            uint sidLength = 0;
            StringBuilder domain = new StringBuilder(256);
            uint domainLength = 255;
            SID_NAME_USE use;
            // This call is expected to fail and write the required byte count into sidLength.
            LookupAccountName(null, principal, sid, ref sidLength, domain, ref domainLength, out use);
            int err = Marshal.GetLastWin32Error();
            // Any error other than insufficient buffer, such as an unknown account, is thrown
            // here.
            if (ERROR_INSUFFICIENT_BUFFER != err)
            {
                throw new Win32Exception(err);
            }
            sid = Marshal.AllocHGlobal((int)sidLength);
            // The first call may have overwritten domainLength, so it is reset to 255 characters,
            // leaving one slot of the 256-character builder for the terminator.
            domainLength = 255;
            if (!LookupAccountName(null, principal, sid, ref sidLength, domain, ref domainLength, out use))
            {
                // The SID buffer is freed on failure because no instance takes ownership of it.
                Marshal.FreeHGlobal(sid);
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            // Ownership of the new buffer passes to the returned instance.
            return new SecurityIdentifier(sid, true);
        }

        /// <summary>
        /// Uses the same two-call pattern. The first call with null buffers reports the user and
        /// domain lengths, and the builders are sized one larger for the terminator.
        /// </summary>
        public SecurityPrincipal GetPrincipal()
        {
            uint userLength = 0;
            uint domainLength = 0;
            SID_NAME_USE use;
            LookupAccountSid(null, _ptr, null, ref userLength, null, ref domainLength, out use);
            int err = Marshal.GetLastWin32Error();
            if (ERROR_INSUFFICIENT_BUFFER != err)
            {
                throw new Win32Exception(err);
            }
            StringBuilder user = new StringBuilder((int)userLength + 1);
            StringBuilder domain = new StringBuilder((int)domainLength + 1);
            if (!LookupAccountSid(null, _ptr, user, ref userLength, domain, ref domainLength, out use))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
            return new SecurityPrincipal(domain.ToString(), user.ToString());
        }

        /// <summary>
        /// Opens a policy handle on the local system with a zeroed system name and attributes. The
        /// caller must close it with LsaClose.
        /// </summary>
        private IntPtr OpenPolicy(uint desiredAccess)
        {
            LSA_UNICODE_STRING systemName = new LSA_UNICODE_STRING();
            IntPtr policy = IntPtr.Zero;
            LSA_OBJECT_ATTRIBUTES attributes = new LSA_OBJECT_ATTRIBUTES
            {
                Length = 0,
                RootDirectory = IntPtr.Zero,
                Attributes = 0,
                SecurityDescriptor = IntPtr.Zero,
                SecurityQualityOfService = IntPtr.Zero
            };
            // LsaOpenPolicy returns an NTSTATUS, which is turned into a Win32 code so that 0 means
            // success and anything else becomes a Win32Exception.
            int err = LsaNtStatusToWinError(LsaOpenPolicy(ref systemName, ref attributes, desiredAccess, out policy));
            if (err != 0)
            {
                throw new Win32Exception(err);
            }
            return policy;
        }

        /// <summary>
        /// Makes counted UTF-16 strings. For "abc", Length is 6 bytes without the terminator and
        /// MaximumLength is 8 with it.
        /// </summary>
        private static LSA_UNICODE_STRING[] GetLsaUnicodeStrings(String[] array)
        {
            LSA_UNICODE_STRING[] result = new LSA_UNICODE_STRING[array.Length];
            for (int i = 0; i < array.Length; i++)
            {
                String s = array[i];
                result[i] = new LSA_UNICODE_STRING();
                result[i].Buffer = Marshal.StringToHGlobalUni(s);
                result[i].Length = (ushort)(s.Length * 2);
                result[i].MaximumLength = (ushort)((s.Length + 1) * 2);
            }
            return result;
        }

        public void AddAccountRights(params String[] privileges)
        {
            // Opens the policy with the same access mask as RemoveAccountRights. The finally block
            // closes the handle whether or not the add succeeds.
            IntPtr policy = OpenPolicy(0x1FFF);
            try
            {
                LSA_UNICODE_STRING[] rights = GetLsaUnicodeStrings(privileges);
                int err = LsaNtStatusToWinError(LsaAddAccountRights(policy, _ptr, rights, rights.Length));
                if (err != 0)
                {
                    throw new Win32Exception(err);
                }
            }
            finally
            {
                LsaClose(policy);
            }
        }

        public void RemoveAccountRights(params String[] privileges)
        {
            IntPtr policy = OpenPolicy(0x1FFF);
            try
            {
                LSA_UNICODE_STRING[] rights = GetLsaUnicodeStrings(privileges);
                // AllRights is false, so only the named rights are removed and the account keeps
                // any others.
                int err = LsaNtStatusToWinError(LsaRemoveAccountRights(policy, _ptr, false, rights, rights.Length));
                if (err != 0)
                {
                    throw new Win32Exception(err);
                }
            }
            finally
            {
                LsaClose(policy);
            }
        }

        public override string ToString()
        {
            return _str;
        }

        /// <summary>
        /// SIDs compare equal when their string forms match, whether or not either instance owns
        /// its pointer.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (null == obj)
            {
                return false;
            }
            SecurityIdentifier sid = obj as SecurityIdentifier;
            // The cast to object avoids a call into the overloaded ==.
            if ((object)sid == null)
            {
                return false;
            }
            return ToString() == sid.ToString();
        }

        public bool Equals(SecurityIdentifier sid)
        {
            if ((object)sid == null)
            {
                return false;
            }
            return ToString() == sid.ToString();
        }

        public static bool operator ==(SecurityIdentifier a, SecurityIdentifier b)
        {
            // Also covers the case where both are null.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.ToString() == b.ToString();
        }

        public static bool operator !=(SecurityIdentifier a, SecurityIdentifier b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Hashes the same string that Equals compares, so equal instances give equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return ToString().GetHashCode();
        }

        public void Dispose()
        {
            // Setting _ptr to zero makes a second Dispose do nothing. Borrowed pointers (_dispose
            // false) are never freed.
            if (_dispose && IntPtr.Zero != _ptr)
            {
                MarshalEx.LocalFree(_ptr);
                _ptr = IntPtr.Zero;
            }
        }
    }
}
