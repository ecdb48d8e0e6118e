/*
 * Exposes OneDrive operations to COM callers: reading the signed-in user, resolving a path to an
 * item id, listing a folder, uploading a file and deleting an item. Credentials must be set first
 * through SetCredentials, SetCredentials2 or SetPasswordHelper. Each operation then calls
 * GetAuthenticatedClient, which loads the token from the token file and refreshes it if needed.
 * The operation then issues one or more Graph requests and blocks on them with WaitWithEvents. Any
 * failure is rethrown through ManageException. The token is kept in _tokenData across calls and
 * reloaded only when it is missing or expired.
 */
namespace ZalviRo.MS.OneDrive
{
    using global::Microsoft.Graph;
    using ZalviRo.Google.InfraStructure;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net.Http.Headers;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;

    using Convert = System.Convert;

    [ComVisible(true)]
    [Guid("B4D98AA3-BF1F-4EB2-9622-F9214E6A4E80")]
    [ComDefaultInterface(typeof(IOneDriveClient))]
    public class OneDriveClient : IOneDriveClient
    {
        // https://github.com/OneDrive/onedrive-sdk-dotnet/blob/master/sdk-module-compatibility.md

        // C# for the Microsoft Graph API
        // https://docs.microsoft.com/en-us/onedrive/developer/code-snippets/get-started-csharp?tabs=cs


        public OneDriveClient()
        {

        }
        public string ClientId { get; private set; }



        /// <summary>
        /// When false, callers get a new Exception whose message is the flattened chain from
        /// GetMessage, instead of the original exception object.
        /// </summary>
        public bool ThrowOriginalException { get; set; }
        public bool NoCache { get; set; }

        private static readonly string[] Scopes = { "User.Read", "User.ReadBasic.All", "Files.ReadWrite", "Sites.ReadWrite.All" };


        private global::Microsoft.Graph.GraphServiceClient _client;

        /// <summary>
        /// Holds the token between calls. Clearing it to null forces the next operation to read the
        /// token file again.
        /// </summary>
        private OAuth2.Client.Common.ITokenData _tokenData = null;


        /// <summary>
        /// Used as an item id that stands for the drive root. It is also returned for paths that
        /// name no folder.
        /// </summary>
        public const string Root = "root";



        #region Token operations that are unique (not replicated in other COM objects)

        public ITokenFilePasswordHelper PasswordHelper { get; private set; }


        /// <summary>
        /// Always throws. Credentials are supplied through SetCredentials, SetCredentials2 or
        /// SetPasswordHelper instead.
        /// </summary>
        public ITokenFilePasswordHelper CreateTokenCache()
        {
            throw new Exception("ITokenFilePasswordHelper.CreateTokenCache() is obsolete and must not be used anymore.");
        }

        /// <summary>
        /// TokenHlp works from ClientId here, whereas token loading builds TokenHlp from
        /// PasswordHelper.
        /// </summary>
        public string[] GetTokenCacheUsers()
        {
            try
            {
                var hlp = new TokenHlp(ClientId);
                return hlp.GetStoredUsers();
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        public string GetTokenCacheFilePath(string userId)
        {
            try
            {  
                return new TokenHlp(ClientId).BuildTokenDataFilePath(userId);
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        public void DeleteTokenCacheUser(string userId)
        {
            throw new Exception("ITokenFilePasswordHelper.DeleteTokenCacheUser() is obsolete and must not be used anymore.");
        }

        /// <summary>
        /// Builds a password helper for userId. SetPasswordHelper then drops any token already in
        /// memory.
        /// </summary>
        public void SetCredentials(string userId, string password = null)
        {
            var ph = new TokenFilePasswordHelper 
            { 
                UserId = userId
            };
            // A null password leaves the helper's Password unset.
            if (password != null)
            {
                ph.SetPassword(password);
            }
            SetPasswordHelper(ph);
        }

        public void SetCredentials2(string userId, string password = null)
        {
            var ph = new TokenFilePasswordHelper 
            { 
                UserId = userId
            };

            // Unlike SetCredentials, the password argument is passed with userId to
            // AlertsPassword.Decrypt. The SecureString that call returns becomes the helper's
            // password.
            System.Security.SecureString ss = ZalviRo.RENRINO.Alerts.AlertsPassword.Decrypt(password, userId);

            ph.Password = ss;

            SetPasswordHelper(ph);
        }


        public void SetPasswordHelper(ITokenFilePasswordHelper hlp)
        {
            PasswordHelper = hlp;
            // Dropping the token here makes the next operation load the token file for the new
            // user, rather than reuse the previous user's token.
            _tokenData = null;
        }

        #endregion


        #region Public methods

        /// <summary>
        /// Returns the UserPrincipalName of the account the token belongs to.
        /// </summary>
        public string Me()
        {
            try
            {
                GraphServiceClient client = GetAuthenticatedClient();
                return client.Me.Request().GetAsync().WaitWithEvents().UserPrincipalName;
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        public string GetId(string path)
        {
            try
            {
                GraphServiceClient client = GetAuthenticatedClient();
                return GetDriveItemId(client, path);
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Returns the children of folderId. A null or whitespace id is treated as the drive root.
        /// </summary>
        public IOneDriveItem[] List(string folderId)
        {
            try
            {
                var res = new ResultsItemList();
                GraphServiceClient client = GetAuthenticatedClient();
                if (folderId != null)
                {
                    folderId = folderId.Trim();
                }
                if (string.IsNullOrEmpty(folderId))
                {
                    folderId = Root;
                }
                // A single children request is made here. Its result is converted into
                // OneDriveItem objects by ResultsItemList.Add.
                var driveItems = client.Me.Drive.Items[folderId].Children.Request().GetAsync().WaitWithEvents();
                res.Add(driveItems);

                return res.ToArray();
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Uploads a local file in chunks through a Graph upload session and returns the created
        /// item. The argument checks run inside the try, so they also reach the caller through
        /// ManageException.
        /// </summary>
        public IOneDriveItem Upload(string filePath, string targetFolderId, string targetFileName)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    throw new ArgumentNullException(nameof(filePath), "The specified file path can't be empty");
                }
                if (!File.Exists(filePath))
                {
                    throw new ArgumentException("The specified path does not appear to be a file", nameof(filePath));
                }
                // A blank target folder means the drive root.
                if (string.IsNullOrWhiteSpace(targetFolderId))
                {
                    targetFolderId = Root;
                }
                if (string.IsNullOrWhiteSpace(targetFileName))
                {
                    targetFileName = System.IO.Path.GetFileName(filePath);
                }

                var fileInfo = new FileInfo(filePath);
                var fileSize = fileInfo.Length;
                long size = 0;

                if (string.IsNullOrWhiteSpace(targetFileName))
                {
                    targetFileName = fileInfo.Name;
                }


                var client = GetAuthenticatedClient();

                // The upload session addresses targetFileName relative to the target folder.
                UploadSession uploadSession =
                    client.Me.Drive.Items[targetFolderId].ItemWithPath(targetFileName).CreateUploadSession().Request().PostAsync().WaitWithEvents();

                // FileShare.Read lets other processes keep reading the file while it is being
                // uploaded.
                using (Stream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Chunks are at most 320 * 1024 = 327,680 bytes. For example, a 1,000,000-byte
                    // file needs four chunk requests: three full chunks and a last one of 16,960
                    // bytes.
                    var maxChunkSize = 320 * 1024; //-V112
                    var provider = new ChunkedUploadProvider(uploadSession, client, stream, maxChunkSize);

                    var chunkRequests = provider.GetUploadChunkRequests();
                    // One buffer of chunk size is reused for every chunk request.
                    var readBuffer = new byte[maxChunkSize];
                    var trackedExceptions = new List<Exception>();
                    DriveItem itemResult = null;


                    foreach (var request in chunkRequests)
                    {
                        var result = provider.GetChunkRequestResponseAsync(request, readBuffer, trackedExceptions).WaitWithEvents();

                        size += request.RangeLength;
                        var pctSize = (100L * size / request.TotalSessionLength);
                        var pctSizeTimes10 = (1000L * size / request.TotalSessionLength);

                        // Only a response that reports a finished upload carries the created item,
                        // so itemResult stays null until that happens.
                        if (result.UploadSucceeded)
                        {
                            itemResult = result.ItemResponse;
                        }
                    }

                    // If no chunk response reported success, the upload is reported as failed.
                    if (itemResult == null)
                    {
                        throw new Exception("Uploading [" + filePath + "] failed.");
                    }
                    else
                    {
                        return new OneDriveItem(itemResult);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        public void Delete(string itemId)
        {
            try
            {
                var client = GetAuthenticatedClient();
                client.Me.Drive.Items[itemId].Request().DeleteAsync().WaitWithEvents();
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns the exception rather than throwing it, so callers write "throw
        /// ManageException(ex)".
        /// </summary>
        private Exception ManageException(Exception ex)
        {
            if (ThrowOriginalException)
            {
                return ex;
            }
            else
            {
                return new Exception(ex.GetMessage(true));
            }
        }


        /// <summary>
        /// Loads or refreshes the token first, then builds a new GraphServiceClient on every call.
        /// </summary>
        private GraphServiceClient GetAuthenticatedClient()
        {
            LoadTokenDataIfNeededAndRefreshIfRequired();

            var authenticationProvider = new DelegateAuthenticationProvider(
                (request) =>
                {
                    // The lambda reads the _tokenData field at the moment each request is sent,
                    // not when the client is built.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", _tokenData.AccessToken);
                    return Task.CompletedTask;
                });


            // https://github.com/microsoftgraph/msgraph-sdk-dotnet
            // https://docs.microsoft.com/en-us/onedrive/developer/code-snippets/quickstart-msal-net


            _client = new GraphServiceClient(authenticationProvider,null);


            return _client;
        }

        /// <summary>
        /// Resolves one path component per request, each relative to the item found for the
        /// previous one. For example, ["Docs", "Reports"] makes two requests and returns the id of
        /// Reports.
        /// </summary>
        private string GetDriveItemId(GraphServiceClient clt, string[] components)
        {
            if (components.Length == 0)
            {
                return Root;
            }
            else
            {
                var req = clt.Me.Drive.Root;

                var driveItem = default(DriveItem);
                var driveItemId = "";

                for (var i = 0; i < components.Length; i++)
                {
                    driveItem = req.ItemWithPath(components[i]).Request().GetAsync().WaitWithEvents();

                    driveItemId = driveItem.Id;
                    req = clt.Me.Drive.Items[driveItem.Id];
                }

                return driveItemId;
            }
        }

        /// <summary>
        /// Normalizes a path and resolves it to an item id. Empty, "root", "/" and "\" return Root
        /// without any request.
        /// </summary>
        private string GetDriveItemId(GraphServiceClient clt, string path)
        {
            if (path != null)
            {
                path = path.Trim();
            }

            if (string.IsNullOrEmpty(path) || path == Root || path == "/" || path == "\\")
            {
                return Root;
            }

            // Both separators are accepted and empty pieces are dropped, so "Docs//Reports\a.txt"
            // gives ["Docs", "Reports", "a.txt"]. A path such as "//" gives no components and
            // resolves to Root.
            var components = path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return GetDriveItemId(clt, components);
        }


        /// <summary>
        /// Does nothing while an unexpired token is in memory. Otherwise it reads the stored token,
        /// lets AuthorizeNativeApp authorize or refresh it, and writes the result back when it
        /// changed.
        /// </summary>
        private void LoadTokenDataIfNeededAndRefreshIfRequired()
        {
            // carga en memoria y refresca si hay que refrescar

            if (_tokenData == null || _tokenData.IsExpired())
            {
                // The token held before this reload is kept so the result can be compared with it
                // to decide whether to save.
                OAuth2.Client.Common.ITokenData tknDataKnown = _tokenData;

                // Token loading needs a password helper that carries a user id.
                if (PasswordHelper == null || PasswordHelper.UserId == null)
                {
                    throw new Exception("SetCredentials() or SetCredentials2() must be called before reading the token data file.");
                }

                var tknHlp = new TokenHlp(PasswordHelper);
                // A missing or expired token is replaced by the copy read from the token file, not
                // refreshed in memory.
                _tokenData = tknHlp.LoadTokenData(PasswordHelper);
                _tokenData.TokenManager = new OAuth2.Client.TokensManager.AzureTokenManager();

                var auth = new OAuth2.Client.TokensManager.AuthorizeNativeApp();
                var config = TokenHlp.GetAuthorizeNativeAppConfig();
                config.KnownTokenData = _tokenData;

                // The loaded token is passed in as KnownTokenData, and the returned token replaces
                // it.
                _tokenData = auth.AuthorizeOrRefreshTokenIfNeededNativeApp(config);


                // The token file is written when no token was held before, or when the access or
                // refresh token differs from the one held before.
                if (tknDataKnown == null || (tknDataKnown != null && (tknDataKnown.AccessToken != _tokenData.AccessToken || tknDataKnown.RefreshToken != _tokenData.RefreshToken)))
                {
                    tknHlp.SaveTokenData(PasswordHelper, _tokenData);
                }
            }
        }
        #endregion
    }
}
