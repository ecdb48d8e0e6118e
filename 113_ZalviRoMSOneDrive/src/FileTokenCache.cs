/*
 * Keeps a Microsoft.Identity.Client TokenCache in a file as Base64 text of DPAPI-protected bytes,
 * with the protection entropy taken from a password helper. The constructor loads the file once.
 * The BeforeAccess hook reloads the file before each cache access, and the AfterAccess hook writes
 * it back only when the cache state changed. Deserializing and writing are wrapped in a named
 * mutex derived from the file path, so every cache using the same path takes the same lock.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Microsoft.Identity.Client;
using ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Threading;
using ZalviRo.Security.Cryptography.Strings;

namespace ZalviRo.MS.OneDrive
{
  /// <summary>
  /// A token file cache that employs a password solution for protection.
  /// </summary>
  class FileTokenCache : TokenCache
  {
    /// <summary>
    /// Writes any cache in the same encrypted format the instance reads, so the constructor can
    /// later load the file.
    /// </summary>
    internal static void Serialize(ITokenFilePasswordHelper hlp, string filePath, TokenCache tc)
    {
      File.WriteAllText(filePath, Encrypt(hlp, tc.Serialize()));
    }

    /// <summary>
    /// Never null after construction, because a default helper is used when none is passed.
    /// </summary>
    ITokenFilePasswordHelper _passwordHelper;

    public string CacheFilePath { get; private set; }

    public FileTokenCache(ITokenFilePasswordHelper passwordHelper, string filePath)
    {
      // password can be null, it doesn't matter (it will be converted to salt)
      if (passwordHelper == null)
        _passwordHelper = new TokenFilePasswordHelper();
      else
        _passwordHelper = passwordHelper;

      CacheFilePath = filePath;

      // These hooks run around each cache access and keep the memory and the file in step.
      AfterAccess = AfterAccessNotification;
      BeforeAccess = BeforeAccessNotification;

      // reload token cache now if file exists
      byte[] bytes;
      // If the file is missing, bytes stays null and is passed to Deserialize as it is.
      if (File.Exists(CacheFilePath))
      {
        string data = File.ReadAllText(CacheFilePath);
        bytes = Decrypt(_passwordHelper, data);
      }
      else
        bytes = null;

      // ReleaseMutex sits in finally so a failing Deserialize still frees the lock for other users
      // of the file.
      using (Mutex mutex = GetMutex())
      {
        try
        {
          Deserialize(bytes);
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }

    }

    /// <summary>
    /// Deleting the file removes the stored state for all clients, not only for clientId.
    /// </summary>
    public override void Clear(string clientId)
    {
      base.Clear(clientId);

      /// delete the file
      File.Delete(CacheFilePath);
    }

    void BeforeAccessNotification(TokenCacheNotificationArgs args)
    {
      // if the file is there - read it
      byte[] bytes;
      if (File.Exists(CacheFilePath))
      {
        string data = File.ReadAllText(CacheFilePath);
        bytes = Decrypt(_passwordHelper, data);
      }
      else
        bytes = null;

      using (Mutex mutex = GetMutex())
      {
        try
        {
          Deserialize(bytes);
        }
        finally
        {
          mutex.ReleaseMutex();
        }
      }
    }

    void AfterAccessNotification(TokenCacheNotificationArgs args)
    {
      // Skipping unchanged state avoids rewriting the file after read-only accesses.
      if (HasStateChanged)
      {
        string s = Encrypt(_passwordHelper, Serialize());
        using (Mutex mutex = GetMutex())
        {
          try
          {
            File.WriteAllText(CacheFilePath, s);

            // after the data has been written note that there is no need to write again
            HasStateChanged = false;
          }
          finally
          {
            mutex.ReleaseMutex();
          }
        }
      }
    }

    Mutex GetMutex(bool lockNow = true)
    {
      // Backslash is reserved in kernel object names, so path separators become underscores; for
      // example, C:\t\c.bin becomes C:_t_c.bin.
      string mutexName = CacheFilePath.Replace('/', '_').Replace('\\', '_');
      Mutex mutex = MutexTools.GetPublicNamedMutex(mutexName, true, lockNow);
      return mutex;
    }

    static string Encrypt(ITokenFilePasswordHelper hlp, byte[] data)
    {
      // With LocalMachine scope, any account on this machine can unprotect the data, so the
      // password-derived entropy is what narrows access.
      byte[] ciphertext = ProtectedData.Protect(data, GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine);
      string s = Convert.ToBase64String(ciphertext);
      return s;
    }

    static byte[] Decrypt(ITokenFilePasswordHelper hlp, string s)
    {
      byte[] ciphertext = Convert.FromBase64String(s);
      byte[] bytes = ProtectedData.Unprotect(ciphertext, GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine);
      return bytes;
    }

    static byte[] GetAdditionalEntropy(ITokenFilePasswordHelper hlp)
    {
      string password = null;
      try
      {
        password = hlp.GetPassword();
        // Without a password the fixed entropy is used, so a file written without one can still be
        // read.
        if (string.IsNullOrEmpty(password))
          return _additionalEntropy;
        // Gives 20 SHA-1 bytes, so a different password makes Unprotect throw a
        // CryptographicException on an existing file.
        return password.ToSHA1Bytes(null);
      }
      finally
      {
        // The plain password string is wiped even when hashing throws.
        if (password != null)
          password.Wipe(WipeBehavior.Default);
      }
    }

    static readonly byte[] _additionalEntropy = Encoding.UTF8.GetBytes("<additional-entropy-placeholder>");
  }
}
