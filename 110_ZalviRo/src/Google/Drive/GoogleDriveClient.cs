/*
 * Wraps the Google Drive v2 and Plus APIs in a COM-visible client that resolves paths to item ids,
 * lists folders, uploads files and deletes items for one stored user account at a time.
 * Credentials enter through SetCredentials, SetCredentials2 or SetPasswordHelper and become
 * PasswordHelper. The Drive operations and Me then go through GetDriveService or GetPlusService.
 * These load the user's token file, decrypting it with an Argon2-derived key when a password is
 * set, refresh it through the native-app OAuth2 flow and save it back if it changed. They then
 * build a service that sends the access token as a Bearer header. The token, the cached services
 * and the last user id are shared instance state, and failures in the wrapped public operations
 * pass through ManageException, which disposes the cached services so the next call rebuilds them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Net.Mail;
using System.Net.Http;

using System.Collections;
using System;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Reflection;

using ZalviRo.Core;
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.IO;
using ZalviRo.Core.Strings;
using ZalviRo.Data;
using ZalviRo.Google;
using ZalviRo.Google.UI;
using TokenFilePasswordHelperGui = ZalviRo.MS.OneDrive.TokenFilePasswordHelperGui;
using ZalviRo.Google.Drive.InfraStructure.PageTokens;
using ZalviRo.Google.InfraStructure;
using ZalviRo.OAuth2.Client;
using ZalviRo.OAuth2.Client.TokensManager;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.Web;
using ZalviRo.RENRINO.Alerts;
using ZalviRo.Configuration;
using ZalviRo.Configuration.Common;

using Google.Apis.Services;
using Google.Apis.Download;

using Google.Apis.Upload;
using Google.Apis.Requests;

using Google.Apis.Json;

using Google.Apis.Drive.v2;
using FilesResource = Google.Apis.Drive.v2.FilesResource;
using Google.Apis.Drive.v2.Data;

using Google.Apis.Plus.v1;
using Newtonsoft.Json;
using File = Google.Apis.Drive.v2.Data.File;

namespace ZalviRo.Google.Drive
{
    /// <summary>
    /// Exposed to COM with a fixed class GUID and IGoogleDriveClient as its default interface. Each
    /// instance holds one user's token and services, so switching users goes through
    /// SetPasswordHelper, which makes the cached services be rebuilt on the next call.
    /// </summary>
    [ComVisible(true)]
    [Guid("D65A04D0-DE70-4097-9F21-134F75B04160")]
    [ComDefaultInterface(typeof(IGoogleDriveClient))]
    public class GoogleDriveClient : IGoogleDriveClient
    {
        /// <summary>
        /// When true, ManageException returns the caught exception unchanged. Otherwise callers get
        /// a plain Exception whose message ExceptionBase.GetMessage builds from the caught one, so
        /// the original exception type is lost.
        /// </summary>
        public bool ThrowOriginalException { get; set; }
        /// <summary>
        /// When true, GetDriveService and GetPlusService build a new service on every call instead
        /// of reusing the cached one.
        /// </summary>
        public bool NoCache { get; set; }

        public const string DefaultClientId = "YOUR_CLIENT_ID.apps.googleusercontent.com";

        private const string DefaultClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Scopes passed to NativeClientGoogleServiceProvider by CreateTokenCache and by the
        /// non-bearer branch of GetService: full Drive access plus the user's e-mail address.
        /// </summary>
        private static string[] _scopes = new[]
        { DriveService.Scope.Drive,
        
                            "https://www.googleapis.com/auth/userinfo.email"


            
            };

        /// <summary>
        /// Supplies the user id and password for the token file. It stays null until one of the
        /// credential setters runs, and token loading reads PasswordHelper.UserId.
        /// </summary>
        public ZalviRo.Google.InfraStructure.ITokenFilePasswordHelper PasswordHelper { get; private set; }
        private SecureString _clientSecret;

        private PlusService _plusService;
        private DriveService _driveService;

        private static ConstructorInfo _ciDriveService;
        private static ConstructorInfo _ciPlusService;

        /// <summary>
        /// Filled once by the static constructor. GetService creates services only through this
        /// map, so it supports exactly DriveService and PlusService and throws KeyNotFoundException
        /// for any other type.
        /// </summary>
        private static Dictionary<System.Type, ConstructorInfo> _mapTypeToConstructorInfo = new Dictionary<System.Type, ConstructorInfo>();

        static GoogleDriveClient()
        {
            _ciDriveService = GetServiceCtor<DriveService>();
            _ciPlusService = GetServiceCtor<PlusService>();

            _mapTypeToConstructorInfo[typeof(DriveService)] = _ciDriveService;
            _mapTypeToConstructorInfo[typeof(PlusService)] = _ciPlusService;
        }

        /// <summary>
        /// Looks for the constructor that takes a BaseClientService.Initializer, public or not.
        /// GetConstructor returns null when there is none, and that only shows up when GetService
        /// invokes the entry.
        /// </summary>
        private static ConstructorInfo GetServiceCtor<TService>()
        {
            Type tServ = typeof(TService);
            Type[] types = new Type[] { typeof(BaseClientService.Initializer) };
            return tServ.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(BaseClientService.Initializer) }, null);
        }

        /// <summary>
        /// The chained constructor first builds and creates a cache folder for the built-in id. The
        /// id and secret are then replaced from the stored OAuth2 config file, and the cache folder
        /// is rebuilt and created for the configured id.
        /// </summary>
        public GoogleDriveClient()
            : this(DefaultClientId, DefaultClientSecret)
        {
            ISettingProperty cfg = new Settings();
            IAuthorizeNativeAppConfig authorizeConfig = GetAuthorizeNativeAppConfig();

            ClientId = authorizeConfig.ClientId;
            _clientSecret = authorizeConfig.ClientSecret.ToSecureString(false);

            _cachesPath = Path.Combine(cfg.GetProperty("zalviro.google.drive.tokens.folder"), ValidNTFSFileNameHelper.Encode(this.ClientId));
            Directory.CreateDirectory(_cachesPath);
        }

        protected AssemblyLoaderAndResolver AssemblyResolver = new AssemblyLoaderAndResolver();

        /// <summary>
        /// User id the cached services were built for. ClearServiceCache and SetPasswordHelper
        /// reset it to empty, so the next GetDriveService or GetPlusService compares unequal and
        /// rebuilds.
        /// </summary>
        private string _lastUserId = string.Empty;

        /// <summary>
        /// Chooses how GetService builds services. True uses the token loaded here with a Bearer
        /// header; false delegates to NativeClientGoogleServiceProvider with a refresh-token file
        /// provider. Me also checks it.
        /// </summary>
        bool _useCnDOAuth2Client = true;

        /// <summary>
        /// The token cache folder is the configured tokens folder plus the NTFS-encoded client id.
        /// It is created here so that LoadTokenData and SaveTokenData can write beside it.
        /// </summary>
        public GoogleDriveClient(string clientId, string clientSecret)
        {
            this.ClientId = clientId;
            _clientSecret = clientSecret.ToSecureString(false);
            _cachesPath = Path.Combine(new Settings().GetProperty("zalviro.google.drive.tokens.folder"), ValidNTFSFileNameHelper.Encode(this.ClientId));
            Directory.CreateDirectory(_cachesPath);
        }

        /// <summary>
        /// Replaces the token used for the next service build. If the new token is null or expired,
        /// the next service request reloads it from the file.
        /// </summary>
        public void SetTokenData(ITokenData tokenData)
        {
            _tokenData = tokenData;
        }

        private string _cachesPath;

        /// <summary>
        /// Static, so every instance shares it. It remembers Argon2 results per user id and
        /// password, so repeated loads and saves can skip the deliberately slow hashing.
        /// </summary>
        private static ZalviRo.Argon2.Caching.ValidatedPasswordCache _validatedPasswordCache = new Argon2.Caching.ValidatedPasswordCache(1d);

        /// <summary>
        /// Last Argon2 encoded string produced or taken from the cache. It is handed to the cache's
        /// Validate, and its parsed Hash becomes the token file key.
        /// </summary>
        private string _currentArgon2String;

        /// <summary>
        /// Builds the tokens folder for a client id, treating null as empty. For a non-blank id the
        /// encoded id is appended a second time. The folder is created before the path is returned.
        /// </summary>
        private static string GetDriveOAuth2TokensDirectory(string clientId)
        {
            if (clientId == null)
                clientId = string.Empty;

            string path = Path.Combine(new Settings().GetProperty("zalviro.google.drive.tokens.folder"), ValidNTFSFileNameHelper.Encode(clientId));

            if (clientId != null && !string.IsNullOrWhiteSpace(clientId))
            {
                string fileDir = ValidNTFSFileNameHelper.Encode(clientId);
                path = Path.Combine(path, fileDir);
            }
            Directory.CreateDirectory(path);
            return path;
        }
        const string OAuth2ConfigFileName = "OAuth2Config.dat";
        /// <summary>
        /// Derived from the tokens path built for no client id, and created if absent. The OAuth2
        /// config file is placed in it.
        /// </summary>
        private static string GetOAuth2ConfigDirectory()
        {
            string path = Path.GetDirectoryName(GetDriveOAuth2TokensDirectory(null));
            Directory.CreateDirectory(path);
            return path;
        }
        private static string GetOAuth2ConfigFilePath()
        {
            return Path.Combine(GetOAuth2ConfigDirectory(), OAuth2ConfigFileName);
        }

        /// <summary>
        /// Reads the native-app OAuth2 settings from the config file, passing the flags as given.
        /// Both the parameterless constructor and token refresh depend on this file.
        /// </summary>
        internal static IAuthorizeNativeAppConfig GetAuthorizeNativeAppConfig()
        {
            var path = GetOAuth2ConfigFilePath();

            IAuthorizeNativeApp anApp = new AuthorizeNativeApp();
            var config = anApp.LoadConfig(path, true, true, null);
            return config;
        }

        private ITokenData _tokenData;

        /// <summary>
        /// Reloads and refreshes only when there is no token or it has expired. A valid in-memory
        /// token is reused without touching the file or the network.
        /// </summary>
        private void LoadTokenDataIfNeededAndRefreshIfRequired()
        {
            if (_tokenData == null || _tokenData.IsExpired())
            {
                var prevTokenData = _tokenData;

                // Checked first because both the token file name and its password come from
                // PasswordHelper.
                if (PasswordHelper.UserId == null)
                    throw new Exception("SetCredentials() or SetCredentials2() must be called before reading the token data file.");

                _tokenData = LoadTokenData(PasswordHelper);
                _tokenData.TokenManager = new GoogleTokenManager();

                AuthorizeNativeApp anApp = new AuthorizeNativeApp();
                var config = GetAuthorizeNativeAppConfig();
                config.KnownTokenData = _tokenData;
                // Hands the loaded token to the native-app flow, which returns either the same
                // token or a refreshed or newly authorised one.
                _tokenData = anApp.AuthorizeOrRefreshTokenIfNeededNativeApp(config);

                // The file is written on the first load, or when either token string changed. An
                // unchanged refresh of an already held token does not rewrite the encrypted file.
                if (prevTokenData == null || (prevTokenData != null && (prevTokenData.AccessToken != _tokenData.AccessToken || prevTokenData.RefreshToken != _tokenData.RefreshToken)))
                {

                    SaveTokenData(PasswordHelper, _tokenData);
                }
            }
        }

        /// <summary>
        /// Derives the file key from the password and then decrypts the token file named after the
        /// user id inside the cache folder. With a blank password, passwd stays null and no salt
        /// file is read.
        /// </summary>
        public ITokenData LoadTokenData(ITokenFilePasswordHelper tokenFilePasswordHelper)
        {
            IAuthorizeNativeApp anApp = new AuthorizeNativeApp();

            byte[] passwd;

            var pwd = tokenFilePasswordHelper.GetPassword();

            var fileName = Path.Combine(_cachesPath, tokenFilePasswordHelper.UserId);

            if (!string.IsNullOrWhiteSpace(pwd))
            {
                // The salt file sits beside the token file as the user id plus ".salt" and holds
                // JSON whose "salt" member is Base64. If the file is missing, reading throws
                // before any decryption is attempted.
                string[] saltStrings = System.IO.File.ReadAllLines(Path.Combine(_cachesPath, tokenFilePasswordHelper.UserId + ".salt"));
                dynamic dynSalt = JsonConvert.DeserializeObject(string.Join(System.Environment.NewLine, saltStrings));

                string saltString = dynSalt["salt"].Value;
                var saltData = Convert.FromBase64String(saltString);

                Argon2.Caching.ValidatedPasswordCacheValue cachedValue;
                // The key joins user id and password. A different password for the same user
                // therefore misses the cache and is hashed again with the stored salt.
                string key = tokenFilePasswordHelper.UserId + "/" + pwd;

                // A null result from Validate means no usable cached hash, so Argon2 runs with the
                // file's salt and the result is cached. Otherwise the cached encoded string is
                // reused.
                if ((cachedValue = _validatedPasswordCache.Validate(key, _currentArgon2String, pwd, false)) == null)
                {
                   _currentArgon2String = Argon2.Wrapper.HashPassword(pwd, saltData, 4, 262144, 4, 32);
                    cachedValue = _validatedPasswordCache.Add(key, _currentArgon2String);
                }
                else
                {
                    _currentArgon2String = cachedValue.Data;
                }


                // Only the raw hash bytes from the encoded Argon2 string are used as the key for
                // the token file.
                var argon2Params = Argon2.Argon2Parameters.Parse(_currentArgon2String);

                passwd = argon2Params.Hash;
            }
            else
                passwd = null;

            try
            {
                var tokenData = anApp.LoadTokenData(fileName, passwd, true, 5, true);
                return tokenData;
            }
            catch (CryptographicException ex)
            {
                // On any failure the cache entry under the bare user id is removed and the
                // exception is rethrown. A CryptographicException first gets a note that the
                // password is the likely cause.
                _validatedPasswordCache.Remove(tokenFilePasswordHelper.UserId);
                ex.AddMessage("(The token's password is probably invalid)");
                throw;
            }
            catch (Exception)
            {
                _validatedPasswordCache.Remove(tokenFilePasswordHelper.UserId);
                throw;
            }
        }

        /// <summary>
        /// Repeats LoadTokenData's key derivation step for step. A file saved here therefore opens
        /// there only with the same password and the same salt file.
        /// </summary>
        public void SaveTokenData(ITokenFilePasswordHelper tokenFilePasswordHelper, ITokenData tokenData)
        {
            IAuthorizeNativeApp anApp = new AuthorizeNativeApp();

            byte[] passwd;
            var pwd = tokenFilePasswordHelper.GetPassword();
            var fileName = Path.Combine(_cachesPath, tokenFilePasswordHelper.UserId);

            if (!string.IsNullOrWhiteSpace(pwd))
            {
                string[] saltStrings = System.IO.File.ReadAllLines(Path.Combine(_cachesPath, tokenFilePasswordHelper.UserId + ".salt"));
                dynamic dynSalt = JsonConvert.DeserializeObject(string.Join(System.Environment.NewLine, saltStrings));

                string saltString = dynSalt["salt"].Value;
                var saltData = Convert.FromBase64String(saltString);

                Argon2.Caching.ValidatedPasswordCacheValue cachedValue;

                string key = tokenFilePasswordHelper.UserId + "/" + pwd;

                if ((cachedValue = _validatedPasswordCache.Validate(key, _currentArgon2String, pwd, false)) == null)
                {
                   _currentArgon2String = Argon2.Wrapper.HashPassword(pwd, saltData, 4, 262144, 4, 32);
                    cachedValue = _validatedPasswordCache.Add(key, _currentArgon2String);
                }
                else
                {
                    _currentArgon2String = cachedValue.Data;
                }


                var argon2Params = Argon2.Argon2Parameters.Parse(_currentArgon2String);


                passwd = argon2Params.Hash;
            }
            else
                passwd = null;

            // The token object writes itself to the same file name and with the same flag values
            // that LoadTokenData reads with.
            tokenData.SaveTokenData(fileName, passwd, true, 5, true);
        }

        public string ClientId { get; private set; }

        /// <summary>
        /// Runs an interactive sign-in with RefreshTokenBehavior.Zero, keeping the refresh token in
        /// memory. It then names the cache entry after the signed-in user's e-mail, asks for a
        /// password through the GUI helper and writes the token file. The returned helper can be
        /// passed to SetPasswordHelper.
        /// </summary>
        public ITokenFilePasswordHelper CreateTokenCache()
        {
            try
            {
                RefreshTokenProvider refTP = new RefreshTokenProvider(null, true);
                refTP.DontThrowOnSave = true;

                // DontThrowOnSave lets the in-memory provider accept the token after sign-in. The
                // browser choice comes from the registry through GetUseDefaultBrowser.
                var srvc = NativeClientGoogleServiceProvider.GetService<PlusService>(this.ClientId, this._clientSecret, _scopes, refTP, NativeClientGoogleServiceProvider.RefreshTokenBehavior.Zero, this.GetUseDefaultBrowser(), null);

                // If the e-mail lookup fails for any reason, the literal "email" becomes the user
                // id and the token file name.
                string userId = "email";
                try
                {
                    userId = srvc.People.Get("me").Execute().Emails[0].Value;
                }
                catch (Exception)
                {
                }

                TokenFilePasswordHelperGui tfphg = new TokenFilePasswordHelperGui();
                tfphg.UserId = userId;

                tfphg.ShowPasswordConfirmation = true;

                var pwHelper = tfphg;

                RefreshTokenFileProvider file = this.CreateRefreshTokenProvider(this.ClientId, pwHelper);
                file.DontThrowIfRefreshTokenIsMissing = true;

                // Copies the refresh token held by the in-memory provider into the file provider
                // for userId. That provider is protected through the GUI password helper.
                file.SetRefreshToken(null, refTP.GetRefreshToken(null));

                return tfphg;
            }
            catch (System.Exception exception)
            {
                throw this.ManageException(exception);
            }
        }

        /// <summary>
        /// The empty user id only satisfies the provider constructor. GetStoredUsers lists the
        /// users that already have cached tokens.
        /// </summary>
        public string[] GetTokenCacheUsers()
        {
            try
            {
                TokenFilePasswordHelper hlp = new TokenFilePasswordHelper { UserId = string.Empty };

                var rt = CreateRefreshTokenProvider(this.ClientId, hlp);
                var users = rt.GetStoredUsers();

                return users;
            }
            catch (Exception ex)
            {
                throw this.ManageException(ex);

            }
        }

        /// <summary>
        /// Not wrapped by ManageException, so errors propagate unchanged and the service cache is
        /// kept.
        /// </summary>
        public string GetTokenCacheFilePath(string userId)
        {
            TokenFilePasswordHelper hlp = new TokenFilePasswordHelper { UserId = userId };

            var rt = CreateRefreshTokenProvider(this.ClientId, hlp);
            return rt.BuildFilePath(userId);
        }

        public void DeleteTokenCacheUser(string userId)
        {
            try
            {
                TokenFilePasswordHelper hlp = new TokenFilePasswordHelper {UserId = userId};

                var rt = CreateRefreshTokenProvider(this.ClientId, hlp);
                // Storing a null refresh token through the file provider is how this user's cached
                // token is removed.
                rt.SetRefreshToken(null, null);
            }
            catch (Exception ex)
            {
                throw this.ManageException(ex);

            }
        }

        /// <summary>
        /// A null password leaves the helper without one, so LoadTokenData and SaveTokenData use no
        /// derived key.
        /// </summary>
        public void SetCredentials(string userId, string password = null)
        {
            TokenFilePasswordHelper passwdHlp = new TokenFilePasswordHelper();

            passwdHlp.UserId = userId;

            if (password != null)
                passwdHlp.SetPassword(password);

            SetPasswordHelper(passwdHlp);
        }

        /// <summary>
        /// Like SetCredentials, except that a non-blank password arrives encrypted and is decrypted
        /// with AlertsPassword.Decrypt keyed on the user id.
        /// </summary>
        public void SetCredentials2(string userId, string password = null)
        {
            TokenFilePasswordHelper passwdHlp = new TokenFilePasswordHelper();
            passwdHlp.UserId = userId;

            if (!string.IsNullOrWhiteSpace(password))
            {
                SecureString plain = AlertsPassword.Decrypt(password, userId);

                passwdHlp.Password = plain;
            }

            SetPasswordHelper(passwdHlp);
        }

        public void SetPasswordHelper(ITokenFilePasswordHelper hlp)
        {
            this.PasswordHelper = hlp;
            // Clearing the last user id makes the next service request rebuild its service. The
            // held token is not cleared here.
            _lastUserId = string.Empty;
        }

        public string Me()
        {
            try
            {

                if (_useCnDOAuth2Client)
                {
                    // GetPlusService is called so that _tokenData is loaded and refreshed before
                    // the user is read from it.
                    var plus = GetPlusService();
                    return this._tokenData.GetUserFromToken(true, true);
                }
                else
                {
                    return "The endpoint does NOT work anymore.";
                }
            }
            catch (System.Exception exception)
            {
                throw ManageException(exception);
            }
        }

        /// <summary>
        /// Resolves a slash path such as "Docs/Report" to its item id. Empty, "root", "/" and "\"
        /// all give "root".
        /// </summary>
        public string GetId(string path)
        {
            try
            {
                var service = GetDriveService();
                return GetDriveItemId(service, path);
            }
            catch (System.Exception exception)
            {
                throw ManageException(exception);
            }
        }

        /// <summary>
        /// Lists the direct children of a folder. A blank folder id falls back to "root", and
        /// trashed items are excluded unless includeTrashed is set.
        /// </summary>
        public IGoogleDriveItem[] List(string folderId = "root", bool includeTrashed = false)
        {
            if (string.IsNullOrWhiteSpace(folderId))
                folderId = "root";

            try
            {
                var driveService = GetDriveService();

                string query = "'" + folderId + "' in parents";
                if (!includeTrashed)
                    query += " AND trashed = false";

                var files = GetFiles(driveService, query);

                List<IGoogleDriveItem> items = new List<IGoogleDriveItem>();
                foreach (global::Google.Apis.Drive.v2.Data.File file in files)
                {
                    items.Add(GoogleDriveItem.FromFile(file));
                }
                return items.ToArray();
            }
            catch (System.Exception exception)
            {
                throw ManageException(exception);
            }
        }


        public IGoogleDriveItem Upload(string filePath, string targetFolderId = "root", string targetFileName = null, bool updateExistingFile = true)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(targetFolderId))
                    targetFolderId = "root";

                if (string.IsNullOrWhiteSpace(targetFileName))
                    targetFileName = new FileInfo(filePath).Name;

                var driveService = GetDriveService();

                string fileId = null;

                // Searches the target folder, skipping subfolders, for a file with the same title.
                // If several match, the loop keeps the last one, and that file is updated instead
                // of a new one being created.
                if (updateExistingFile)
                {
                    string query = "'" + targetFolderId + "' in parents AND trashed = false";
                    var files = GetFiles(driveService, query);
                    foreach (var file in files)
                    {
                        if (file.MimeType != "application/vnd.google-apps.folder")
                        {
                            if (file.Title == targetFileName)
                                fileId = file.Id;
                        }
                    }
                }

                // A null fileId makes UploadFileAsync insert a new file; otherwise it updates the
                // matched file's content and metadata.
                return UploadFileAsync(driveService, filePath, targetFolderId, targetFileName, fileId);
            }
            catch (System.Exception exception)
            {
                throw ManageException(exception);
            }
        }

        public void Delete(string itemId)
        {
            try
            {
                var service = GetDriveService();
                // TaskExt.WaitWithEvents blocks on the async delete, so the method returns only
                // after the request completes or throws.
                TaskExt.WaitWithEvents(service.Files.Delete(itemId).ExecuteAsync());
            }
            catch (System.Exception exception)
            {
                throw ManageException(exception);
            }
        }

        private System.Exception ManageException(System.Exception ex)
        {
            // Any failure disposes both cached services and clears the user id, so a broken or
            // stale service is never reused.
            ClearServiceCache();

            if (ThrowOriginalException)
                return ex;
            else
                return new System.Exception(ExceptionBase.GetMessage(true, ex, 3));
        }

        /// <summary>
        /// With no helper given, the current PasswordHelper is used. The provider locates files
        /// through the same settings property as the cache folder.
        /// </summary>
        private RefreshTokenFileProvider CreateRefreshTokenProvider(string clientId, ITokenFilePasswordHelper hlp = null)
        {
            if (hlp == null)
                hlp = this.PasswordHelper;

            return new RefreshTokenFileProvider(clientId, hlp, "zalviro.google.drive.tokens.folder");
        }

        private TService GetService<TService>(NativeClientGoogleServiceProvider.RefreshTokenBehavior refreshTokenBehavior = NativeClientGoogleServiceProvider.RefreshTokenBehavior.Required)
            where TService : global::Google.Apis.Services.BaseClientService, new()
        {
            // Every build first makes sure a current token is loaded, so a service never starts
            // with an expired access token.
            LoadTokenDataIfNeededAndRefreshIfRequired();

            if (_useCnDOAuth2Client)
            {
                global::Google.Apis.Services.BaseClientService.Initializer initializer = new global::Google.Apis.Services.BaseClientService.Initializer();
                initializer.ApplicationName = "ZalviRo Google Drive Client";
                // Invokes the cached Initializer constructor for TService. The access token is
                // then set as the Bearer authorization header on the service's HttpClient, so
                // token refresh stays with this class.
                TService svr = (TService)_mapTypeToConstructorInfo[typeof(TService)].Invoke(new object[] { initializer });
                svr.HttpClient.DefaultRequestHeaders.Authorization =
                    new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer",
                        this._tokenData.AccessToken);

                return svr;
            }
            else
            {
                IRefreshTokenProvider prov = CreateRefreshTokenProvider(this.ClientId);

                // The fallback path lets NativeClientGoogleServiceProvider manage authorisation
                // with the client secret, the scopes and a refresh-token file provider, and never
                // opens the default browser.
                return NativeClientGoogleServiceProvider.GetService<TService>
                                   (this.ClientId, this._clientSecret, _scopes, prov, refreshTokenBehavior, false, null);
            }
        }

        /// <summary>
        /// Disposes both services and resets the user id. GetDriveService and GetPlusService share
        /// this cache, so clearing it for one also drops the other.
        /// </summary>
        private void ClearServiceCache()
        {
            this._lastUserId = string.Empty;

            if (_plusService != null)
            {
                _plusService.Dispose();
                _plusService = null;
            }

            if (_driveService != null)
            {
                _driveService.Dispose();
                _driveService = null;
            }
        }

        /// <summary>
        /// With NoCache a new service is built on every call; otherwise one is cached per user id
        /// and rebuilt when the user changes or the token has expired.
        /// </summary>
        private PlusService GetPlusService()
        {
            if (NoCache)
                return GetService<PlusService>(refreshTokenBehavior: NativeClientGoogleServiceProvider.RefreshTokenBehavior.Required);

            if (PasswordHelper.UserId != this._lastUserId || _tokenData == null || _tokenData.IsExpired())
            {
                ClearServiceCache();
            }

            if (_plusService == null)
            {
                _plusService = GetService<PlusService>(refreshTokenBehavior: NativeClientGoogleServiceProvider.RefreshTokenBehavior.Required);
            }


            this._lastUserId = PasswordHelper.UserId;

            return _plusService;
        }

        private DriveService GetDriveService()
        {

            // Without a PasswordHelper no cache is used. The service is still built through
            // GetService, which needs a loaded token.
            if (NoCache || PasswordHelper == null)
                return GetService<DriveService>(refreshTokenBehavior: NativeClientGoogleServiceProvider.RefreshTokenBehavior.Required);

            // A changed user, a missing token or an expired token invalidates the cached service
            // before reuse.
            if (PasswordHelper.UserId != this._lastUserId || _tokenData == null || _tokenData.IsExpired())
            {
                ClearServiceCache();
            }

            if (_driveService == null)
            {
                _driveService = GetService<DriveService>(refreshTokenBehavior: NativeClientGoogleServiceProvider.RefreshTokenBehavior.Required);
            }

            this._lastUserId = PasswordHelper.UserId;

            return _driveService;
        }

        /// <summary>
        /// Walks the components from the root, one child lookup per name. A component starting with
        /// ":" is taken as an item id: "Docs/:abc/Report" goes from root to the Docs child, jumps
        /// to item "abc" and ends at its child "Report".
        /// </summary>
        private string GetDriveItemId(DriveService clt, string[] components)
        {
            if (components.Length == 0)
                return "root";

            string itemId = "root";
            for (int i = 0; i < components.Length; i++)
            {
                string itemName = components[i];
                if (itemName.StartsWith(":"))
                {
                    itemId = itemName.Substring(1);
                }
                else
                {
                    // The query has no trashed filter, so trashed children can match. The first
                    // file with the title wins.
                    string query = "'" + itemId + "' in parents";
                    var files = GetFiles(clt, query).ToList();
                    File file = files.Where(data => data.Title == itemName).FirstOrDefault();

                    // Outside strict mode, a second pass compares against trimmed titles, treating
                    // a null title as empty.
                    if (file == null && !StrictGetId)
                        file = files.Where(data => (data.Title ?? string.Empty).Trim() == itemName).FirstOrDefault();

                    // The message gives the whole path and the component that failed, for example
                    // failing at "Report" in "Docs/Report".
                    if (file == null)
                        throw new Exception("Id not found for path [" + string.Join("/", components) + "]" + System.Environment.NewLine + "Failed at [" + itemName + "]");

                    itemId = file.Id;
                }
            }
            return itemId;
        }

        /// <summary>
        /// When false (the default), a component that matches no title exactly is retried against
        /// trimmed titles.
        /// </summary>
        public bool StrictGetId { get; set; }

        private string GetDriveItemId(DriveService clt, string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path == "root" || path == "/" || path == "\\")
                return "root";

            // A leading slash is dropped, so "/Docs/Report" and "Docs/Report" resolve the same
            // way.
            if (path.StartsWith("/"))
                path = path.Substring(1);

            // The path is split on '/' with '"' passed to Helper.SplitPath as its quote character,
            // and Helper.RemoveDelimiter is applied to the parts.
            string[] comps = Helper.RemoveDelimiter(Helper.SplitPath(path, '/', '"'));
            return GetDriveItemId(clt, comps);
        }

        private IEnumerable<File> GetFiles(DriveService service, string query = "'root' in parents")
        {
            FilesResource.ListRequest lrq = service.Files.List();
            lrq.Q = query;

            // The list request is wrapped in the page-token helper with int.MaxValue as its limit.
            // Callers enumerate the files across pages without handling page tokens themselves.
            return new
                ZalviRo.Google.BigQuery.InfraStructure.PageTokens.PageTokenWrapperHlp<FileList, File>
                (new FileListRequest(lrq), int.MaxValue).AsEnumerable();
        }

        /// <summary>
        /// Despite its name, the method blocks until the resumable upload ends. It inserts a new
        /// file, or updates fileId when one is given, and returns the item built from the server's
        /// response.
        /// </summary>
        private IGoogleDriveItem UploadFileAsync(DriveService service, string filePath, string targetFolderId, string targetFileName, string fileId)
        {
            FileInfo fi = new FileInfo(filePath);

            if (string.IsNullOrWhiteSpace(targetFileName))
                targetFileName = fi.Name;

            string mimeType = MimeMapping.GetMimeType(fi.Extension);

            // Only the text after the last backslash becomes the Drive title, so "sub\report.pdf"
            // is uploaded as "report.pdf".
            string folderTitle = targetFileName;

            if (folderTitle.LastIndexOf('\\') != -1)
            {
                folderTitle = folderTitle.Substring(folderTitle.LastIndexOf('\\') + 1);
            }

            // The stream stays open for the whole upload and is closed by the continuation below,
            // whether the upload succeeds or fails.
            FileStream uploadStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);

            ParentReference pr = new ParentReference();
            pr.Id = targetFolderId;

            List<ParentReference> parents = new List<ParentReference>();
            parents.Add(pr);

            ResumableUpload<File, File> rs;
            if (fileId != null)
            {
                rs = service.Files.Update(new File { Title = folderTitle, Parents = parents }
                    , fileId, uploadStream, mimeType);
            }
            else
            {
                rs = service.Files.Insert(new File { Title = folderTitle, Parents = parents }
                     , uploadStream, mimeType);
            }

            // Data is sent in chunks of 524288 bytes, that is 512 KiB.
            rs.ChunkSize = 524288;

            File uploadedFile = null;
            // The server's file metadata arrives through this event. It is the only source of the
            // returned item.
            rs.ResponseReceived += file =>
            {
                uploadedFile = file;

            };

            var tsk = rs.UploadAsync();
            tsk.ContinueWith(t =>
                {
                }, TaskContinuationOptions.NotOnRanToCompletion);

            tsk.ContinueWith(t =>
            {
                uploadStream.Dispose();
            });

            // WaitWithEvents returns the final upload progress, whose Exception holds any failure.
            // That exception is rethrown rather than returning an item.
            var upldprg = TaskExt.WaitWithEvents(tsk);

            if (upldprg.Exception != null)
                throw upldprg.Exception;

            return GoogleDriveItem.FromFile(uploadedFile);
        }

        private void Download_ProgressChanged(IDownloadProgress progress)
        {

        }

        private void Upload_ProgressChanged(IUploadProgress progress)
        {

        }

        private void Upload_ResponseReceived(File file)
        {

        }

        /// <summary>
        /// Builds a Drive link whose export mode is "download" when download is true and "view"
        /// otherwise, followed by the file id.
        /// </summary>
        public static string GenerateDirectLink(string fileId, bool download = false)
        {
            string mode = download == true ? "download" : "view";

            return "https://" + "drive.google.com" + "/uc?export=" + mode + "&id=" + fileId;
        }

        private bool GetUseDefaultBrowser()
        {
            // If the registry key is missing, the default browser is used.
            var key = global::Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\DataSet\Google\RefreshTokens\Drive", false);
            if (key == null)
                return true; //DEFAULT.

            // If the key exists but has no UseDefaultBrowser value, the value reads as 0, meaning
            // false. A stored value that is not an integer makes the cast throw.
            return (int)key.GetValue("UseDefaultBrowser", 0) != 0;
        }
    }
}
