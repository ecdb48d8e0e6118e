namespace ZalviRo.MS.OneDrive
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using global::Newtonsoft.Json.Linq;
    using ZalviRo.Configuration.Common;
    using ZalviRo.Core.IO;
    using ZalviRo.Google.InfraStructure;
    using ZalviRo.OAuth2.Client.Common;
    using ZalviRo.OAuth2.Client.TokensManager;

    /// <summary>
    /// The OneDrive token files: one file per user in the folder of the client id, below the
    /// OneDrive tokens folder, beside "&lt;user&gt;.salt" when it has a password. The OAuth2
    /// configuration (client id, tenant, scopes) is OAuth2Config.dat, in the folder above the
    /// tokens folder. A password gives the file key through Argon2 with the user's salt; without
    /// one the file is kept with no key.
    /// </summary>
    internal class TokenHlp : ITokenHlp
    {
        const string OAuth2ConfigFileName = "OAuth2Config.dat";

        private readonly string _cachesPath;

        /// <summary>
        /// A null client id takes the one of the OAuth2 configuration.
        /// </summary>
        public TokenHlp(string clientId)
        {
            if (clientId == null)
                clientId = GetAuthorizeNativeAppConfig().ClientId;
            _cachesPath = Path.Combine(GetTokensFolder(), ValidNTFSFileNameHelper.Encode(clientId ?? string.Empty));
            Directory.CreateDirectory(_cachesPath);
        }

        public TokenHlp(ITokenFilePasswordHelper passwordHelper) : this((string)null)
        {
        }

        private static string GetTokensFolder()
        {
            ISettingProperty cfg = new Configuration.Settings();
            return cfg.GetProperty(Configuration.Settings.MSOneDriveTokensDirectoryNameSpace);
        }

        internal static IAuthorizeNativeAppConfig GetAuthorizeNativeAppConfig()
        {
            var path = Path.Combine(Path.GetDirectoryName(GetTokensFolder().TrimEnd(Path.DirectorySeparatorChar)), OAuth2ConfigFileName);
            return new AuthorizeNativeApp().LoadConfig(path, true, true, null);
        }

        public string BuildTokenDataFilePath(string userId)
        {
            return Path.Combine(_cachesPath, userId);
        }

        public string[] GetStoredUsers()
        {
            return Directory.GetFiles(_cachesPath).Select(Path.GetFileName).Where(f => !f.EndsWith(".salt")).ToArray();
        }

        public void DeleteStoredUser(string user)
        {
            File.Delete(BuildTokenDataFilePath(user));
            File.Delete(BuildTokenDataFilePath(user) + ".salt");
        }

        public bool HasTokenCacheForUser(string user)
        {
            return File.Exists(BuildTokenDataFilePath(user));
        }

        public ITokenData LoadTokenData(ITokenFilePasswordHelper hlp)
        {
            return new AuthorizeNativeApp().LoadTokenData(BuildTokenDataFilePath(hlp.UserId), GetKey(hlp, false), true, 5, true);
        }

        public void SaveTokenData(ITokenFilePasswordHelper hlp, ITokenData tokenData)
        {
            tokenData.SaveTokenData(BuildTokenDataFilePath(hlp.UserId), GetKey(hlp, true), true, 5, true);
        }

        /// <summary>
        /// The Argon2 hash of the password with the user's salt; null without a password. Saving
        /// makes the salt when the user has none yet.
        /// </summary>
        private byte[] GetKey(ITokenFilePasswordHelper hlp, bool createSalt)
        {
            var pwd = hlp.GetPassword();
            if (string.IsNullOrWhiteSpace(pwd))
                return null;
            var saltFile = BuildTokenDataFilePath(hlp.UserId) + ".salt";
            if (createSalt && !File.Exists(saltFile))
            {
                var salt = new byte[16];
                using (var rng = RandomNumberGenerator.Create())
                    rng.GetBytes(salt);
                File.WriteAllText(saltFile, new JObject { ["salt"] = Convert.ToBase64String(salt) }.ToString());
            }
            var saltData = Convert.FromBase64String((string)JObject.Parse(File.ReadAllText(saltFile))["salt"]);
            return Argon2.Argon2Parameters.Parse(Argon2.Wrapper.HashPassword(pwd, saltData, 4, 262144, 4, 32)).Hash;
        }
    }
}
