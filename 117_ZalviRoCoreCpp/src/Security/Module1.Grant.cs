using System;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Grants a SID full access on another process and one of its threads (their kernel-object DACLs),
/// so that a user impersonated there can open them. Windows only.
/// </summary>
internal partial class Module1
{
    private const int READ_CONTROL = 0x00020000;
    private const int WRITE_DAC = 0x00040000;

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern SafeWaitHandle OpenProcess(int desiredAccess, bool inheritHandle, int processId);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern SafeWaitHandle OpenThread(int desiredAccess, bool inheritHandle, int threadId);

    internal static void impl_GrantAccessOnProcessAndThreadToSID(string sid, int processId, int threadId)
    {
        var identifier = new SecurityIdentifier(sid);
        using (SafeWaitHandle process = OpenProcess(READ_CONTROL | WRITE_DAC, false, processId))
            GrantAll(process, identifier);
        using (SafeWaitHandle thread = OpenThread(READ_CONTROL | WRITE_DAC, false, threadId))
            GrantAll(thread, identifier);
    }

    private static void GrantAll(SafeHandle handle, SecurityIdentifier sid)
    {
        if (handle.IsInvalid)
            throw new System.ComponentModel.Win32Exception(Marshal.GetLastWin32Error());
        var security = new KernelObjectSecurity(handle);
        security.AddAccessRule(new KernelObjectAccessRule(sid, -1 /* all rights */, AccessControlType.Allow));
        security.Persist(handle);
    }

    private class KernelObjectAccessRule : AccessRule
    {
        public KernelObjectAccessRule(IdentityReference identity, int accessMask, AccessControlType type)
            : base(identity, accessMask, false, InheritanceFlags.None, PropagationFlags.None, type)
        {
        }
    }

    private class KernelObjectSecurity : NativeObjectSecurity
    {
        public KernelObjectSecurity(SafeHandle handle)
            : base(false, ResourceType.KernelObject, handle, AccessControlSections.Access)
        {
        }

        public new void AddAccessRule(AccessRule rule) { base.AddAccessRule(rule); }

        public void Persist(SafeHandle handle) { Persist(handle, AccessControlSections.Access); }

        public override Type AccessRightType => typeof(int);
        public override Type AccessRuleType => typeof(KernelObjectAccessRule);
        public override Type AuditRuleType => typeof(AuditRule);

        public override AccessRule AccessRuleFactory(IdentityReference identityReference, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AccessControlType type)
        {
            return new KernelObjectAccessRule(identityReference, accessMask, type);
        }

        public override AuditRule AuditRuleFactory(IdentityReference identityReference, int accessMask, bool isInherited, InheritanceFlags inheritanceFlags, PropagationFlags propagationFlags, AuditFlags flags)
        {
            throw new NotSupportedException();
        }
    }
}
