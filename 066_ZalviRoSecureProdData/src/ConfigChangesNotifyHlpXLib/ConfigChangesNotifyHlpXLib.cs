/*
 * Declares a COM interop enum of notification kinds and an imported notify-helper interface whose
 * only member, Ping, is bound by dispatch ID 2.
 */
namespace ConfigChangesNotifyHlpXLib {

    using System;
    using System.Runtime.InteropServices;

    [Guid( "B22800E2-AB09-4030-A10A-7AB8692E1381" )]
    [TypeIdentifier( "AC3AA1D6-2693-427C-BA6D-F16C7CF34CB0", "ConfigChangesNotifyHlpXLib.NotifyConfigChanged_ENUM" )]
    public enum NotifyConfigChanged_ENUM {
        NOTIFY_DEFAULT = 0,
        /// <summary>
        /// Shares the value 0 with NOTIFY_DEFAULT, so the two compare equal.
        /// </summary>
        NOTIFY_SECURITY_UPDATE_PERFORMED = 0,
        NOTIFY_WINDOWS_GROUPS_CHANGED = 1,
    }

    [ComImport]
    [TypeIdentifier()]
    [Guid( "1B2E7E89-747C-43F9-B4C6-331734F645F7" )]
    public interface IConfigChangesNotifyHlp {
        [DispId( 2 )]
        void Ping();
    }
}
