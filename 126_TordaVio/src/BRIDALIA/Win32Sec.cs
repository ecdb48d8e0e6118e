using System;
using System.Runtime.InteropServices;

namespace TordaVio.BRIDALIA
{
    /// <summary>
    /// The advapi32/kernel32 security-descriptor and ACL functions that SdWrapper calls. Windows
    /// only.
    /// </summary>
    internal static class Win32Sec
    {
        public const uint ACL_REVISION = 2;
        public const uint SECURITY_DESCRIPTOR_REVISION = 1;
        /// <summary>AclSizeInformation, the ACL_INFORMATION_CLASS asked of GetAclInformation.</summary>
        public const uint ACL_SIZE_INFORMATION = 2;

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetAce(IntPtr pAcl, uint dwAceIndex, out IntPtr pAce);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool IsValidSid(IntPtr pSid);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern uint GetLengthSid(IntPtr pSid);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ConvertSidToStringSid(IntPtr pSid, out IntPtr pStringSid);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool ConvertStringSidToSid(IntPtr stringSid, out IntPtr pSid);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool InitializeAcl(IntPtr pAcl, uint nAclLength, uint dwAclRevision);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool AddAccessAllowedAce(IntPtr pAcl, uint dwAceRevision, uint accessMask, IntPtr pSid);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool AddAce(IntPtr pAcl, uint dwAceRevision, uint dwStartingAceIndex, IntPtr pAceList, uint nAceListLength);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetAclInformation(IntPtr pAcl, IntPtr pAclInformation, uint nAclInformationLength, uint dwAclInformationClass);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool IsValidAcl(IntPtr pAcl);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool InitializeSecurityDescriptor(IntPtr pSecurityDescriptor, uint dwRevision);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool IsValidSecurityDescriptor(IntPtr pSecurityDescriptor);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern uint GetSecurityDescriptorLength(IntPtr pSecurityDescriptor);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, out bool bDaclPresent, out IntPtr pDacl, out bool bDaclDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool SetSecurityDescriptorDacl(IntPtr pSecurityDescriptor, bool bDaclPresent, IntPtr pDacl, bool bDaclDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetSecurityDescriptorGroup(IntPtr pSecurityDescriptor, out IntPtr pGroup, out bool bGroupDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool SetSecurityDescriptorGroup(IntPtr pSecurityDescriptor, IntPtr pGroup, bool bGroupDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool GetSecurityDescriptorOwner(IntPtr pSecurityDescriptor, out IntPtr pOwner, out bool bOwnerDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool SetSecurityDescriptorOwner(IntPtr pSecurityDescriptor, IntPtr pOwner, bool bOwnerDefaulted);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool MakeSelfRelativeSD(IntPtr pAbsoluteSecurityDescriptor, IntPtr pSelfRelativeSecurityDescriptor, ref uint lpdwBufferLength);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }
}
