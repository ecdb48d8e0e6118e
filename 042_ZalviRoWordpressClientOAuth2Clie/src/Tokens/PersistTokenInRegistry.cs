/*
 * Stores one encrypted token as the string value "json" under BaseRegistryPath plus the key, below
 * RootKey, which defaults to the current user's hive. Save writes, and raises OnTokenSaved, only
 * when the stored JSON differs. Clear writes an empty string, which Load then reports as no token.
 * None of these methods takes the storage mutex; GetKey only names it for callers that lock
 * through GetTokenStorageMutex.
 */
using System;
using Microsoft.Win32;
using System.IO;
using ZalviRo.Wordpress.Client.OAuth2Client;
using ZalviRo.Security.Cryptography.Strings;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
    /// <summary>
    /// Stores the access token data in the registry.
    /// </summary>
    public class PersistTokenInRegistry : PersistTokenBase, IPersistToken
    {
        private const string BaseRegistryPath = @"SOFTWARE\DataSet\Wordpress\OAuth2\Tokens";

        string _key;

        public event TokenLoadedHandler OnTokenLoaded;
        public event TokenSavedHandler OnTokenSaved;
        public event TokenClearedHandler OnTokenCleared;

        public RegistryKey RootKey { get; set; }
        public bool AccessRegistryAsAdmin { get; set; }

        /// <summary>
        /// The key becomes a subkey path below BaseRegistryPath, so any backslashes in it add
        /// nesting levels.
        /// </summary>
        public PersistTokenInRegistry(string key = @"tenant.example\4601")
        {
            RootKey = Registry.CurrentUser;
            _key = key;
        }

        public bool DisableAutoSave { get; set; }

        /// <inheritdoc />
        public IToken Load()
        {
            return Load(false);
        }

        /// <inheritdoc />
        public void Save(IToken token, TokenSavedReason tokenSavedReason = TokenSavedReason.Generic)
        {
            // A null token raises only OnTokenCleared, never OnTokenSaved.
            if (token == null)
            {
                Clear(TokenClearedReason.Generic);
                return;
            }

            var tokenLoaded = Load(true); // Check if previously stored data is different
            // Both sides of the comparison are JSON of decrypted values. Only a difference causes
            // a write and the saved event.
            if (tokenLoaded == null || (tokenLoaded != null && tokenLoaded.ToJson() != token.ToJson()))
            {
                var json = token == null ? null : token.ToEncryptedJson();
                Save(json);
                if (OnTokenSaved != null)
                    OnTokenSaved(this, new TokenSavedArgs { Key = _key, Token = token, TokenSavedReason = tokenSavedReason });
            }
        }

        /// <summary>
        ///  Clear the saved access token.
        /// </summary>
        public void Clear(TokenClearedReason tokenClearedReason = TokenClearedReason.Generic)
        {
            // Writing an empty string leaves the value in place rather than deleting it. Load
            // treats blank text as no stored token and returns null.
            Save(string.Empty);
            if (OnTokenCleared != null)
                OnTokenCleared(this, new TokenClearedArgs { Key = _key, TokenClearedReason = tokenClearedReason });
        }

        /// <summary>
        /// Load the saved JSON access token.
        /// </summary>
        public IToken Load(bool noEvents)
        {
            // The subkey is opened read-only. A missing subkey, or a missing or blank json value,
            // returns null and raises no event.
            var path = GetRegistryPath();
            using (var subKey = RootKey.OpenSubKey(path, false))
            {
                if (subKey == null)
                    return null;

                var json = subKey.GetValue("json", string.Empty) as string;
                if (string.IsNullOrWhiteSpace(json))
                    return null;

                Token token = Token.FromEncryptedJson(json);
                if (OnTokenLoaded != null && !noEvents)
                    OnTokenLoaded(this, new TokenLoadedArgs { Key = _key, Token = token });
                return token;
            }
        }

        /// <summary>
        /// Very generic saving method
        /// </summary>
        /// <param name="json"></param>
        private void Save(string json)
        {
            var path = GetRegistryPath();
            // When AccessRegistryAsAdmin is set, the write goes to SaveAsAdmin instead.
            // SaveAsAdmin throws NotImplementedException unless a derived class overrides it.
            if (!AccessRegistryAsAdmin)
                using (var subKey = RootKey.CreateSubKey(path))
                {
                    // The subkey is opened for writing, and created under RootKey if it does not exist yet.
                    subKey.SetValue("json", json, RegistryValueKind.String);
                }
            else
                SaveAsAdmin(path, json);
        }

        /// <summary>
        /// This access the registry as admin
        /// Currently this is not coded in this library
        /// </summary>
        /// <param name="registryPath"></param>
        /// <param name="json"></param>
        protected virtual void SaveAsAdmin(string registryPath, string json)
        {
            throw new NotImplementedException("SaveAsAdmin() must be implemented by the client in a derived class. Or set RootKey to something else than HKLM and DisableAdminRequirement to true before calling Save()");
        }

        private string GetRegistryPath()
        {
            return Path.Combine(BaseRegistryPath, _key);
        }

        /// <summary>
        /// The root key's name is part of the key, so the same path under different roots gets a
        /// different mutex. hash=false gives the readable form that appears in the timeout message.
        /// </summary>
        protected override string GetKey(bool hash = true)
        {
            string key = GetType().FullName + ":" + Path.Combine(RootKey.ToString(), GetRegistryPath());
            if (hash)
                key = key.ToSHA1String();
            return key;
        }
    }
}
