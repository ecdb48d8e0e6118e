using ZalviRo.Core.Strings;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.Security.Principal;
using Microsoft.Win32;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Provide robust refresh token Persistence / Recovery to registry
    /// </summary>
    public class RefreshTokenRegistryProvider : IRefreshTokenProvider, IRefreshTokenProvider2
    {
        /// <summary>
        /// Default base path
        /// </summary>
        public const string DefaultBaseRegistryPath = @"software\DataSet\Google\RefreshTokens";
        /// <summary>
        /// Will be used as a Value in Registry
        /// </summary>
        public const string EntryName = "RefreshToken";

        /// <summary>
        /// This mutex is used as a lock to let software enough time to load the token
        /// in the transferts between processes and thread.
        /// </summary>
        public const string MutexStartName = "zalviro_google_refresh_token_reg_lock_";

        /// <summary>
        /// Default DPAPI OTP secret
        /// </summary>
        static byte[] additionalEntropy = { 0, 0, 0, 0, 0 };
        /// <summary>
        /// String form of the LocalSystem SID, compared with caller-supplied SIDs to choose the
        /// HKLM hive.
        /// </summary>
        static string sidLcalSystem = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).ToString();

        private SecUACHelperLib.ID7SecUACHelperObj iD7SecUACHelperObj;

        // If need a feature based on DPAPI machine and another byDPAPI currentUser */
        const string scopeLocalMachineMarker = "LM ";

        private string baseRegistryPath;
        private string regKeySubPath;
        /// <summary>
        /// RefreshToken Persistence using the registry and DPAPI
        /// </summary>
        /// <param name="regKeySubPath">The registry key is made from the path and subpath</param>
        /// <param name="baseRegistryPath">default is @"software\DataSet\Google\RefreshTokens".
        /// When running under an account that is not the current user, then the stored refresh token is placed
        /// in the HKEY_USERS\[sid] wellknown hive. Software running as the LocalSystem account will find the token in LocalMachine registry.</param>
        public RefreshTokenRegistryProvider(string regKeySubPath, string baseRegistryPath = null)
        {
            // A null baseRegistryPath selects the default. regKeySubPath must not be null, because
            // Path.Combine and the mutex name both use it.
            if (baseRegistryPath == null)
                this.baseRegistryPath = DefaultBaseRegistryPath;
            else
                this.baseRegistryPath = baseRegistryPath;
            this.regKeySubPath = regKeySubPath;
        }

        /// <summary>
        /// Opens base\sub under HKLM when running as LocalSystem, otherwise under HKCU. If that
        /// open finds nothing, the key is created under HKCU, and that created key is writable.
        /// </summary>
        private RegistryKey openKey(bool writable = false)
        {
            string path = Path.Combine(baseRegistryPath, regKeySubPath);
            RegistryKey K;
            if (Helper.IsRunningUnderWellKnownSID(WellKnownSidType.LocalSystemSid))
                K = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, writable);
            else
                K = global::Microsoft.Win32.Registry.CurrentUser.OpenSubKey(path, writable);
            if (K == null)
                K = global::Microsoft.Win32.Registry.CurrentUser.CreateSubKey(path);
            return K;
        }

        /// <summary>
        /// If the code is calling while running under the LocalSytem account, then we need to store the token
        /// blob in LocalMachine registry hive. Where the code doesn't run under LOcalSystem account, the code
        /// should remotely and indirectly write to HKEY_USERS\[sid] with the help of an COM elevated administrator object. 
        /// When currently running under LocalSystem account,then the registry path is relative to 
        /// registry HKEY_LOCAL_MACHINE\, to HKEY_USERS where calling while running under normal user.
        /// This helper returns the handle and the path that can be passed of SetRefreshToken(
        /// SID,
        /// </summary>
        private int getRegistryKeyAndPath(string SID, out string registryPath, bool useHKUsersForSYSTEMToo = false)
        {
            // Returns a raw root handle plus a relative path for the elevated helper. For the
            // LocalSystem SID the root is HKLM with base\sub, unless useHKUsersForSYSTEMToo forces
            // HKEY_USERS. Example: SID S-1-5-18, sub "app", forced gives
            // HKEY_USERS\S-1-5-18\software\DataSet\Google\RefreshTokens\app.
            int hKey;
            // Running under LocalSystem
            if (SID == sidLcalSystem && !useHKUsersForSYSTEMToo)
            {
                hKey = global::Microsoft.Win32.Registry.LocalMachine.Handle.DangerousGetHandle().ToInt32();
                registryPath = baseRegistryPath;
            }
            // <<< However it's should avoid loading HKEY_USERS
            else
            {
                hKey = global::Microsoft.Win32.Registry.Users.Handle.DangerousGetHandle().ToInt32();
                registryPath = Path.Combine(SID, baseRegistryPath);
            }

            registryPath = Path.Combine(registryPath, regKeySubPath);

            return hKey;
        }
        /// <summary>
        /// A missing value gives null. By default text is trimmed, and empty or whitespace-only
        /// text also becomes null, so the empty string written to clear a token reads as absent.
        /// </summary>
        private string getStringValue(RegistryKey K, string name, string defaultValue = null, bool emptyIsNull = true, bool trim = true)
        {
            object o = K.GetValue(name, defaultValue);
            if (o == null)
                return null;
            string s = o.ToString();
            if (trim)
                s = s.Trim();
            if (emptyIsNull && string.IsNullOrEmpty(s))
                s = null;
            return s;
        }

        private Mutex getMutex(bool lockNow = true)
        {
            // One named mutex per sub path serializes readers and writers across processes. '/'
            // becomes '_', so "a/b" gives the suffix "a_b".
            return ZalviRo.Core.Threading.MutexTools.GetPublicNamedMutex(MutexStartName + regKeySubPath.Replace('/', '_'), true, lockNow);
        }
        private SecUACHelperLib.ID7SecUACHelperObj GetID7SecUACHelperObj()
        {
            // The elevated object is created once per instance and then reused. A null cast result
            // is not kept, so the next call launches again.
            if (iD7SecUACHelperObj == null)
            {
                object o = UAC.LaunchElevatedCOMObject(new Guid("A7DFE168-F1BA-4E64-B51D-879283174BEB"), typeof(SecUACHelperLib.ID7SecUACHelperObj).GUID);
                iD7SecUACHelperObj = o as SecUACHelperLib.ID7SecUACHelperObj;
            }
            return iD7SecUACHelperObj;
        }

        /// <summary>
        /// Stored format: an optional "LM " prefix, then Base64 of the DPAPI-protected UTF-16
        /// token. The prefix selects LocalMachine scope; otherwise CurrentUser scope is used. Text
        /// that is not Base64 yields null, while an Unprotect failure propagates.
        /// </summary>
        public SecureString GetRefreshToken(Uri url)
        {
            SecureString result = null;
            string s = null;
            using (var mutex = getMutex(true))
            {
                try
                {
                    RegistryKey K = openKey();
                    object o = getStringValue(K, EntryName);

                    /* If there is nothing, then maybe the user has provided a token in the registry under "ClearRefreshToken" */
                    if (o == null)
                    {
                        // Fallback to a plain-text value that is neither trimmed nor decoded. The
                        // finally block still releases the mutex on this early return.
                        o = K.GetValue("ClearRefreshToken", null);
                        if (o != null)
                            result = o.ToString().ToSecureString(true);
                        else
                            result = null;
                        return result;
                    }

                    byte[] protectedSecret = null;
                    s = o.ToString();

                    DataProtectionScope F;
                    if (s.StartsWith(scopeLocalMachineMarker))
                    {
                        s = s.Substring(scopeLocalMachineMarker.Length);
                        F = DataProtectionScope.LocalMachine;
                    }
                    else
                        F = DataProtectionScope.CurrentUser;

                    try
                    {
                        protectedSecret = Convert.FromBase64String(s);
                    }
                    catch (Exception)
                    {
                        protectedSecret = null;
                    }

                    if (protectedSecret != null)
                    {
                        try
                        {
                            /* unprotect the refresh token using DPAPI*/
                            s = Encoding.Unicode.GetString(ProtectedData.Unprotect(protectedSecret,
                              additionalEntropy, F));

                            result = s.ToSecureString(true);
                            /* Where needed we can duplicate the key to both*/
                            if (F == DataProtectionScope.LocalMachine)
                            {
                                try
                                {
                                    SetRefreshToken(url, result);
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                        finally
                        {
                            // Zeroes the decoded blob whether or not Unprotect succeeded.
                            if (protectedSecret != null)
                                for (int i = 0; i < protectedSecret.Length; i++)
                                    protectedSecret[i] = 0;
                        }

                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            return result;
        }

        public void SetRefreshToken(Uri url, SecureString refreshToken)
        {
            SetRefreshToken(url, refreshToken, null);
        }

        /// <summary>
        /// Without a SID, writes to the current key with CurrentUser scope, and null deletes the
        /// value. With a SID, the elevated helper writes an "LM "-prefixed LocalMachine-scoped
        /// value, and null writes an empty string, which reads back as absent.
        /// </summary>
        public void SetRefreshToken(Uri url, SecureString refreshToken, string SID = null)
        {
            using (var mutex = getMutex(true))
            {
                string secret = null;
                try
                {
                    if (SID == null)
                    {
                        RegistryKey K = openKey(true);
                        if (refreshToken == null)
                        {
                            // Deletes only an existing value, because DeleteValue throws when the
                            // value is missing.
                            if (getStringValue(K, EntryName) != null)
                                K.DeleteValue(EntryName);
                            return;
                        }
                        else
                        {
                            secret = refreshToken.ToNonSecureString();
                            string s = Convert.ToBase64String(ProtectedData.Protect(
                                Encoding.Unicode.GetBytes(secret),
                                additionalEntropy, DataProtectionScope.CurrentUser));
                            K.SetValue(EntryName, s);
                        }
                    }
                    else
                    {
                        string path;
                        string path2 = null;
                        int hKey = getRegistryKeyAndPath(SID, out path);
                        int? hKey2 = null;
                        // LocalSystem also gets a copy under HKEY_USERS\S-1-5-18, in addition to
                        // HKLM.
                        if (SID == sidLcalSystem)
                            hKey2 = getRegistryKeyAndPath(SID, out path2, true);
                        iD7SecUACHelperObj = GetID7SecUACHelperObj();
                        if (refreshToken == null)
                        {
                            iD7SecUACHelperObj.RegWriteString(hKey, path, EntryName, string.Empty);
                            if (hKey2 != null)
                                iD7SecUACHelperObj.RegWriteString(hKey2.Value, path2, EntryName, string.Empty);
                        }
                        else
                        {
                            secret = refreshToken.ToNonSecureString();
                            string s = scopeLocalMachineMarker + Convert.ToBase64String(ProtectedData.Protect(
                                Encoding.Unicode.GetBytes(secret),
                                additionalEntropy, DataProtectionScope.LocalMachine));
                            iD7SecUACHelperObj.RegWriteString(hKey, path, EntryName, s);

                            if (hKey2 != null)
                                iD7SecUACHelperObj.RegWriteString(hKey2.Value, path2, EntryName, s);
                        }
                    }
                }
                finally
                {
                    // Wipes the plain-text copy and releases the mutex on every path, including
                    // the early return after deletion.
                    if (secret != null)
                        secret.Wipe();
                    mutex.ReleaseMutex();
                }
            }
        }
    }
}
