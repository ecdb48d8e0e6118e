/*
 * Stores one encrypted refresh token per user, one file for each user id, in a folder taken from a
 * configured setting plus the encoded client id. Tokens are protected with Windows DPAPI at
 * machine scope, using entropy derived from the password helper, and are written as base64 text.
 * Each file read or write runs while a named mutex built from the file path is held, so processes
 * using the same path take turns. Decryption runs after the mutex is released, and the url
 * arguments are not used.
 */
using ZalviRo.Core.IO;
using ZalviRo.Configuration;
using ZalviRo.Configuration.Common;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using ZalviRo.Core.Threading;
using ZalviRo.Security.Cryptography.Strings;
using System;
using ZalviRo.Core.Diagnostics;
using ZalviRo.Core.Strings;

namespace ZalviRo.Google.InfraStructure
{

    public class RefreshTokenFileProvider : IRefreshTokenProvider
    {
        private string _cachesPath;
        private ITokenFilePasswordHelper _passwordHelper;
        
     
        public string UserId
        {
            get
            {
                return _passwordHelper.UserId;
            }
        }

        public string CacheFilePath
        {
            get;
            private set;
        }


        /// <summary>
        /// false by default
        /// </summary>
        public bool DontThrowIfRefreshTokenIsMissing { get; set; }

        /// <summary>
        /// Example: if the setting names folder F and the user id is "bob", the token file is
        /// F\&lt;encoded client id&gt;\bob. The folder is created if it is missing, and
        /// CacheFilePath is fixed here, so a later change of UserId does not move it.
        /// </summary>
        public RefreshTokenFileProvider(string clientId, ITokenFilePasswordHelper hlp, string nameSpace = "zalviro.google.drive.tokens.folder")
        {
            _passwordHelper = hlp;
            ISettingProperty iSettingProperty = new Settings();
            _cachesPath = Path.Combine(iSettingProperty.GetProperty(nameSpace), ValidNTFSFileNameHelper.Encode(clientId));
            Directory.CreateDirectory(_cachesPath);
            CacheFilePath = BuildFilePath(UserId);
        }
        public string BuildFilePath(string user)
        {
            return Path.Combine(_cachesPath, user);
        }
        /// <summary>
        /// Each file name in the client folder is treated as a user id, matching how BuildFilePath
        /// names files. An empty folder gives an empty array.
        /// </summary>
        public string[] GetStoredUsers()
        {
            var files = Directory.GetFiles(_cachesPath, "*");
            List<string> result = new List<string>();
            foreach (var file in files)
            {
                result.Add(new FileInfo(file).Name);
            }
            return result.ToArray();
        }
        public SecureString GetRefreshToken(Uri url)
        {
            SecureString r = null;
            string s=null;
            using (var m=GetMutex(true))
            {
                try
                {
                    if (!File.Exists(CacheFilePath))
                    {
                        // When DontThrowIfRefreshTokenIsMissing is set, a missing file yields null
                        // instead of an exception.
                        if (!DontThrowIfRefreshTokenIsMissing)
                        {
                            throw new Exception("User [" + UserId + "] has no refresh token. ");
                        }
                        r = null;
                    }
                    else
                    {
                        s = File.ReadAllText(CacheFilePath);
                    }

                }
                finally
                {
                    m.ReleaseMutex();
                }
            }

            if (s != null)
            {
                try
                {
                    r = Decrypt(_passwordHelper, s);
                }
                catch(Exception)
                {
                    // When decryption fails, SetAskPasswordOnce is called on a GUI password helper
                    // before the original exception is rethrown.
                    if(_passwordHelper is ITokenFilePasswordHelperGui)
                    {
                        (_passwordHelper as ITokenFilePasswordHelperGui).SetAskPasswordOnce();
                    }
                    throw;
                }
            }
            return r;
        }

        /// <summary>
        /// A null token deletes the file. Encryption runs before the mutex is taken, so the lock
        /// covers only the file operation.
        /// </summary>
        public void SetRefreshToken(Uri url, SecureString refreshToken)
        {
            string encryptedRefreshToken;
            if (refreshToken != null)
            {
                encryptedRefreshToken = Encrypt(_passwordHelper, refreshToken);
            }
            else
            {
                encryptedRefreshToken = null;
            }

            using (var m = GetMutex(true))
            {
                try
                {
                    if (refreshToken == null)
                    {
                        // File.Delete does not throw when the file is already absent, so clearing
                        // twice is harmless.
                        File.Delete(CacheFilePath);
                        return;
                    }
                    File.WriteAllText(CacheFilePath, encryptedRefreshToken);
                }
                finally
                {
                    m.ReleaseMutex();
                }
            }


        }


        private Mutex GetMutex(bool lockNow=true)
        {
            // Named mutexes treat a backslash as a namespace separator, so path separators become
            // underscores. Example: C:\t\bob becomes C:_t_bob.
            return MutexTools.GetPublicNamedMutex(CacheFilePath.Replace('/','_').Replace('\\','_'),true,lockNow);
        }

        /// <summary>
        /// Decrypt must use the same Encoding.Default conversion and the same entropy, or stored
        /// tokens cannot be read back. The plain string and bytes are wiped and zeroed in finally
        /// whether or not protection succeeds.
        /// </summary>
        private static string Encrypt(ITokenFilePasswordHelper hlp, SecureString refreshToken)
        {
            string s = refreshToken.ToNonSecureString();
            byte[] bytes=Encoding.Default.GetBytes(s);
            try
            {
                return Convert.ToBase64String(ProtectedData.Protect(bytes, GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine));
            }
            finally
            {
                if(s!=null) s.Wipe();
                if (bytes != null) bytes.Clear();
            }
        }

        private static SecureString Decrypt(ITokenFilePasswordHelper hlp, string s)
        {
            byte[] bytes=null;
            string ss=null;
            try
            {
                bytes = ProtectedData.Unprotect(Convert.FromBase64String(s), GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine);
                ss = Encoding.Default.GetString(bytes);
                return ss.ToSecureString();
            }
            finally
            {
                if (bytes != null) bytes.Clear();
                if (ss != null) ss.Wipe();
            }
        }

        /// <summary>
        /// A null or empty password falls back to the fixed _additionalEntropy bytes, and any other
        /// password is turned into entropy by ToSHA1Bytes. A token can be read only with the same
        /// password that was used to write it.
        /// </summary>
        private static byte[] GetAdditionalEntropy(ITokenFilePasswordHelper hlp)
        {
            string password=null;
            try
            {
                password = hlp.GetPassword();
                if (string.IsNullOrEmpty(password))
                {
                    return _additionalEntropy;
                }
                return password.ToSHA1Bytes(null);
            }
            finally
            {
                if(password!=null) password.Wipe();
            }
        }

       

        /// <summary>
        /// Changing these bytes makes files written without a password unreadable.
        /// </summary>
        private static byte[] _additionalEntropy = Encoding.UTF8.GetBytes("ADDITIONAL_ENTROPY_PLACEHOLDER");

    }
}
