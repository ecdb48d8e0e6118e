using System;
using System.Security.AccessControl;
using Microsoft.Win32;

namespace ZalviRo.Windows.Security
{
    /// <summary>
    /// The launch permissions of a DCOM server: the LaunchPermission security descriptor of its AppID
    /// under HKLM\SOFTWARE\Classes\AppID. An AppID without one starts from the machine-wide
    /// DefaultLaunchPermission (HKLM\SOFTWARE\Microsoft\Ole). Changes are written back on Dispose.
    /// </summary>
    public class LaunchPermission : IDisposable
    {
        private RegistryKey _key;
        private readonly RawSecurityDescriptor _sd;
        private bool _changed;

        private LaunchPermission(RegistryKey key, RawSecurityDescriptor sd)
        {
            _key = key;
            _sd = sd;
        }

        /// <summary>
        /// appId in registry form, e.g. {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}. Throws
        /// LaunchPermissionNotFoundException when the AppID is not registered or no descriptor is found.
        /// </summary>
        public static LaunchPermission OpenAppId(string appId)
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\AppID\" + appId, true);
            if (key == null)
            {
                throw new LaunchPermissionNotFoundException(appId);
            }
            byte[] sd = key.GetValue("LaunchPermission") as byte[];
            if (sd == null)
            {
                using (RegistryKey ole = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Ole"))
                {
                    sd = ole == null ? null : ole.GetValue("DefaultLaunchPermission") as byte[];
                }
            }
            if (sd == null)
            {
                key.Close();
                throw new LaunchPermissionNotFoundException(appId);
            }
            return new LaunchPermission(key, new RawSecurityDescriptor(sd, 0));
        }

        /// <summary>
        /// Allows the account the rights of accessMask (COM_RIGHTS_EXECUTE 1, EXECUTE_LOCAL 2,
        /// EXECUTE_REMOTE 4, ACTIVATE_LOCAL 8, ACTIVATE_REMOTE 16); an allow entry it already has gets
        /// the rights added.
        /// </summary>
        public void AddAccessAllowed(SecurityIdentifier sid, uint accessMask)
        {
            var id = new System.Security.Principal.SecurityIdentifier(sid.ToString());
            RawAcl dacl = _sd.DiscretionaryAcl ?? new RawAcl(GenericAcl.AclRevision, 1);
            _changed = true;
            for (int i = 0; i < dacl.Count; i++)
            {
                CommonAce ace = dacl[i] as CommonAce;
                if (ace != null && ace.AceQualifier == AceQualifier.AccessAllowed && ace.SecurityIdentifier == id)
                {
                    ace.AccessMask |= (int)accessMask;
                    return;
                }
            }
            dacl.InsertAce(dacl.Count, new CommonAce(AceFlags.None, AceQualifier.AccessAllowed, (int)accessMask, id, false, null));
            _sd.DiscretionaryAcl = dacl;
            _sd.SetFlags(_sd.ControlFlags | ControlFlags.DiscretionaryAclPresent);
        }

        public void Dispose()
        {
            if (_key == null)
            {
                return;
            }
            if (_changed)
            {
                byte[] binary = new byte[_sd.BinaryLength];
                _sd.GetBinaryForm(binary, 0);
                _key.SetValue("LaunchPermission", binary, RegistryValueKind.Binary);
            }
            _key.Close();
            _key = null;
        }
    }

    /// <summary>
    /// The AppID is not registered, or neither it nor the machine holds a launch permission.
    /// </summary>
    public class LaunchPermissionNotFoundException : Exception
    {
        public LaunchPermissionNotFoundException(string appId) : base("No launch permission found for AppID " + appId + ".") { }
    }
}
