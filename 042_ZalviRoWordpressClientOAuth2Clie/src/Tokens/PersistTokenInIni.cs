/*
 * Stores one encrypted token as a single entry in the General section of an INI file, and every
 * read or write takes the shared named mutex from PersistTokenBase. Save reads the current entry
 * under that lock and writes only when the JSON differs. Clear writes a null value. Load decrypts
 * the entry and returns null when it is blank.
 */
using ZalviRo.Configuration;
using ZalviRo.Configuration.Common;
using ZalviRo.Security.Cryptography.Strings;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
    public class PersistTokenInIni : PersistTokenBase, IPersistToken
    {
        private const string EntryPrefix = "OAuth2_";
        private const string Section = "General";

        string _key;
        string _iniFile;
        string _entryName;

        public event TokenLoadedHandler OnTokenLoaded;
        public event TokenSavedHandler OnTokenSaved;
        public event TokenClearedHandler OnTokenCleared;

        /// <summary>
        /// When iniFile is null, the path comes from a settings property. The entry name joins
        /// prefix, a backslash, "OAuth2_" and key, so key "abc" with the default prefix gives
        /// WP\OAuth2_abc.
        /// </summary>
        public PersistTokenInIni(string key, string iniFile = null, string prefix = "WP")
        {
            _key = key;
            var sett = new ZalviRo.Configuration.Common.Settings();
            if (iniFile == null)
                _iniFile = sett.GetProperty("zalviro.data.ddi.aliases.filepath");
            else
                _iniFile = iniFile;
            _entryName = prefix + '\\' + EntryPrefix + key;
        }

        public IToken Load()
        {
            return Load(false);
        }

        /// <summary>
        /// A null token goes to Clear. Clear takes the named mutex again, which works because the
        /// owning thread can reacquire it, and it releases only its own hold. OnTokenSaved fires
        /// after the lock is released, including when nothing was written because the stored JSON
        /// matched and when the token was null.
        /// </summary>
        public void Save(IToken token, TokenSavedReason tokenSavedReason = TokenSavedReason.Generic)
        {
            var win32 = new ZalviRo.Configuration.Common.Ini();
            using (var mutex = GetTokenStorageMutex(true))
            {
                try
                {
                    if (token == null)
                    {
                        Clear(TokenClearedReason.Generic);
                    }
                    else
                    {
                        // noSync avoids locking again because this thread already holds the mutex.
                        // noEvents keeps the comparison from raising OnTokenLoaded.
                        var tokenLoaded = Load(true, true);
                        if (tokenLoaded == null || (tokenLoaded != null && tokenLoaded.ToJson() != token.ToJson()))
                        {
                            string s = token.ToEncryptedJson();
                            win32.WriteProfileString(Section, _entryName, s, _iniFile);
                        }
                    }
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            if(OnTokenSaved != null)
                OnTokenSaved(this, new TokenSavedArgs { Key = _key, Token = token, TokenSavedReason = tokenSavedReason });
        }

        /// <inheritdoc/>
        public void Clear(TokenClearedReason tokenClearedReason = TokenClearedReason.Generic)
        {
            var win32 = new ZalviRo.Configuration.Common.Ini();
            using (var mutex = GetTokenStorageMutex(true))
            {
                try
                {
                    win32.WriteProfileString(Section, _entryName, null, _iniFile);
                }
                finally
                {
                    mutex.ReleaseMutex();
                }
            }
            if (OnTokenCleared != null)
                OnTokenCleared(this, new TokenClearedArgs { Key = _key, TokenClearedReason = tokenClearedReason });
        }

        /// <summary>
        /// A missing or blank entry returns null without raising OnTokenLoaded. The early return
        /// still runs finally, so the lock is released.
        /// </summary>
        IToken Load(bool noEvents, bool noSync = false)
        {
            IToken token;
            var win32 = new ZalviRo.Configuration.Common.Ini();
            // With noSync the mutex is null. using accepts a null resource, and finally checks for
            // null before calling ReleaseMutex.
            using (var mutex = noSync ? null : GetTokenStorageMutex(true))
            {
                try 
                {
                    string s = win32.GetProfileString(Section, _entryName, null, _iniFile);
                    if (string.IsNullOrWhiteSpace(s))
                        return null;
                    token = Token.FromEncryptedJson(s);
                }
                finally
                {
                    if (mutex != null)
                        mutex.ReleaseMutex();
                }
            }

            if (OnTokenLoaded != null && !noEvents)
                OnTokenLoaded(this, new TokenLoadedArgs { Key = _key, Token = token });

            return token;
        }

        /// <summary>
        /// The type name, INI path and entry name identify the storage, so instances pointing at
        /// the same file and entry share a mutex. Spelling the same path differently gives a
        /// different mutex.
        /// </summary>
        protected override string GetKey(bool hash = true)
        { 
            string key = GetType().FullName + ":" + _iniFile + '?' + _entryName;
            if(hash)
                key = key.ToSHA1String();
            return key;
        }
    }
}
