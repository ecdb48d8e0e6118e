/*
 * Wraps the Dropbox SDK in COM-visible classes so a Windows host can sign in, list, upload to,
 * create and delete Dropbox paths. CreateTokenCache runs an interactive login, reads the account
 * email and stores the access token in a per-user file. The token is encrypted with DPAPI, using
 * entropy taken from a password helper. Later calls need a helper set through SetCredentials,
 * SetCredentials2 or SetPasswordHelper first. GetClient then reads and decrypts that user's file
 * and caches one SDK client per user id. Every SDK task is waited on synchronously, either by
 * blocking outright or by pumping the Windows message loop.
 */
using ZalviRo.Configuration.Common;
using ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Threading;
using ZalviRo.Dropbox.Infrastructure;
using ZalviRo.Dropbox.UI;
using ZalviRo.Core.IO;
using ZalviRo.MS.OneDrive;
using ZalviRo.Security.Cryptography;
using ZalviRo.Security.Cryptography.Strings;
using Dropbox.Api;
using Dropbox.Api.Files;
using Dropbox.Api.Users;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalviRo.Dropbox
{
    /// <summary>
    /// Keeps one cached SDK client in _client, tagged with the user id in _lastUserId. Any failure
    /// goes through ManageException, which drops that client, so the next call rebuilds it from the
    /// token file.
    /// </summary>
    [Guid("9AEBCEE9-D222-4195-AA80-58DC1047C359"), ComVisible(true)]
    [ComDefaultInterface(typeof(IDropboxClient))]
    public class DropboxClient : IDropboxClient
    {
        /// <summary>
        /// The parameterless constructor passes this as the app key.
        /// </summary>
        public const string DefaultApiKey = "YOUR_APP_KEY";
        private const string DefaultAppSecret = "YOUR_APP_SECRET";
        /// <summary>
        /// Only passed to the login form during CreateTokenCache; the SDK client itself is built
        /// from an access token alone.
        /// </summary>
        private string _appSecret;
        /// <summary>
        /// Reused while PasswordHelper.UserId equals _lastUserId and NoCache is false;
        /// ClearClientCache disposes and nulls it.
        /// </summary>
        private global::Dropbox.Api.DropboxClient _client;

        /// <summary>
        /// List substitutes this when folderId is blank, because the Dropbox API names the root
        /// folder with an empty path.
        /// </summary>
        public static string Root => string.Empty;
        /// <summary>
        /// When true, ManageException hands back the caught exception unchanged; when false, it
        /// returns a new Exception holding only the formatted message text.
        /// </summary>
        public bool ThrowOriginalException { get; set; }
        /// <summary>
        /// When true, GetClient builds a fresh client on every call and neither stores nor disposes
        /// it, so the token file is re-read and decrypted each time.
        /// </summary>
        public bool NoCache { get; set; }
        /// <summary>
        /// Chooses how Wait finishes a task: a plain blocking wait, or 100 ms polls that call
        /// Application.DoEvents between checks.
        /// </summary>
        public bool Blocking { get; set; }
        /// <summary>
        /// Must be set before Me, List, Upload, Delete or CreateFolder, because GetClient reads its
        /// UserId and the token file provider reads its password.
        /// </summary>
        public ITokenFilePasswordHelper PasswordHelper { get; private set; }

        public DropboxClient() : this(DefaultApiKey, DefaultAppSecret) { }

        /// <summary>
        /// Empty means no client is tied to a user yet, which forces GetClient to rebuild on its
        /// next call.
        /// </summary>
        string _lastUserId = string.Empty;

        /// <summary>
        /// To get an app key for your app, register your app at the <a href="https://www.dropbox.com/developers/apps">Dropbox developers page</a>.
        /// </summary>
        /// <param name="clientId">
        /// Each app developed for Dropbox has two keys: an "app key" and an "app secret".
        /// </param>
        /// <param name="appSecret">The app secret matching the app key.</param>
        public DropboxClient(string clientId, string appSecret)
        {
            ClientId = clientId;
            _appSecret = appSecret;
        }

        public string ClientId { get; private set; }

        /// <summary>
        /// Runs the login form and reads the account email through a temporary in-memory token. It
        /// then prompts for a password and writes the encrypted token to the file named after that
        /// email. Finally it returns the helper that holds the chosen password.
        /// </summary>
        public ITokenFilePasswordHelper CreateTokenCache()
        {
            try
            {
                IWin32Window winOwner = null;
                // A null result from the login form means the user closed it, and this is reported
                // as a cancellation.
                string szAccessToken = Wait(LoginForm.GetAccessToken(null, winOwner, ClientId, _appSecret));
                if (szAccessToken == null)
                {
                    throw new OperationCanceledException();
                }

                // The token file does not exist yet, so the account lookup uses an in-memory
                // provider holding the fresh token.
                var atp = new AccessTokenProvider { AccessToken = szAccessToken };
                using (var client = GetClient(atp))
                {
                    Account account = Wait(client.Users.GetCurrentAccountAsync());
                    // The email becomes the user id, and with it the token file name.
                    string szUserId = account.Email;

                    // SetAccessToken encrypts through this helper, and its GetPassword shows the
                    // password dialog with a confirmation field. Cancelling that dialog throws
                    // OperationCanceledException.
                    var tokenFilePasswordHelper = new TokenFilePasswordHelperGui()
                    {
                        UserId = szUserId,
                        ShowPasswordConfirmation = true
                    };
                    AccessTokenFileProvider tokenFile = new AccessTokenFileProvider(tokenFilePasswordHelper, ClientId, Configuration.Settings.DropboxTokensDirectoryNameSpace);
                    tokenFile.SetAccessToken(szAccessToken);

                    // If the cached client belongs to the same user, it still holds the previous
                    // token, so it is dropped and the next call reads the new file.
                    if (_lastUserId == szUserId)
                    {
                        ClearClientCache();
                    }

                    return tokenFilePasswordHelper;
                }
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Returns every file name in the token folder for this app key; each stored user id is one
        /// file name.
        /// </summary>
        public string[] GetTokenCacheUsers()
        {
            try
            {
                // The helper has no UserId, so the provider's CacheFilePath is just the folder
                // path; only GetStoredUsers is used here.
                AccessTokenFileProvider tokenFile = new AccessTokenFileProvider(new TokenFilePasswordHelper(), ClientId, Configuration.Settings.DropboxTokensDirectoryNameSpace);
                return tokenFile.GetStoredUsers();
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Builds the path whether or not the file exists.
        /// </summary>
        public string GetTokenCacheFilePath(string userId)
        {
            try
            {
                AccessTokenFileProvider tokenFile = new AccessTokenFileProvider(new TokenFilePasswordHelper()
                {
                    UserId = userId
                }, ClientId, Configuration.Settings.DropboxTokensDirectoryNameSpace);
                return tokenFile.BuildFilePath(userId);
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        public void DeleteTokenCacheUser(string userId)
        {
            try
            {
                AccessTokenFileProvider tokenFile = new AccessTokenFileProvider(new TokenFilePasswordHelper()
                {
                    UserId = userId
                }, ClientId, Configuration.Settings.DropboxTokensDirectoryNameSpace);
                // A null token makes SetAccessToken delete the user's file; File.Delete does not
                // throw when the file is already absent.
                tokenFile.SetAccessToken(null);
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// The plain-text password, when given, is stored as a SecureString and later becomes the
        /// encryption entropy. With null, GetPassword returns null and the fixed entropy bytes are
        /// used instead.
        /// </summary>
        public void SetCredentials(string userId, string password = null)
        {
            var hlp = new TokenFilePasswordHelper()
            {
                UserId = userId
            };
            if (password != null)
            {
                hlp.SetPassword(password);
            }

            SetPasswordHelper(hlp);
        }

        /// <summary>
        /// The password arrives encrypted and is decrypted with the user id as input. A null, empty
        /// or whitespace-only value leaves the helper without a password.
        /// </summary>
        public void SetCredentials2(string userId, string password = null)
        {
            var hlp = new TokenFilePasswordHelper()
            {
                UserId = userId
            };
            if (!string.IsNullOrWhiteSpace(password))
            {
                SecureString securePassword;
                securePassword = RENRINO.Alerts.AlertsPassword.Decrypt(password, userId);
                hlp.Password = securePassword;
            }

            SetPasswordHelper(hlp);
        }

        /// <summary>
        /// Resetting _lastUserId makes the next GetClient dispose any cached client, even when the
        /// new helper has the same user id.
        /// </summary>
        public void SetPasswordHelper(ITokenFilePasswordHelper hlp)
        {
            PasswordHelper = hlp;
            _lastUserId = string.Empty;
        }

        /// <summary>
        /// Returns the email of the account whose stored token the current client uses.
        /// </summary>
        public string Me()
        {
            try
            {
                var client = GetClient();
                var acc = Wait(client.Users.GetCurrentAccountAsync());
                return acc.Email;
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Splits on both slash kinds, drops empty segments and joins with "/" plus a leading "/".
        /// For example, "\\Docs//a\\b.txt" becomes "/Docs/a/b.txt", while "", "/" and "\\" all
        /// become the empty root id. A null path fails inside Split, and that error passes through
        /// ManageException.
        /// </summary>
        public string GetId(string path)
        {
            try
            {
                string[] arr = path.Split('/', '\\').Where(x => x != string.Empty).ToArray();
                var szId = string.Join("/", arr);
                if (szId != string.Empty)
                {
                    szId = "/" + szId;
                }

                return szId;
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Collects every page of entries, then returns folders first and files second, each group
        /// in the order the API returned it. Entries that are neither folders nor files are left
        /// out.
        /// </summary>
        public IDropboxItem[] List(string folderId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(folderId))
                {
                    folderId = Root;
                }

                global::Dropbox.Api.DropboxClient client = GetClient();

                List<Metadata> entries = new List<Metadata>();
                // folderId is passed as is, so it should already be in the form GetId produces or
                // an Id taken from a returned item.
                var list = Wait(client.Files.ListFolderAsync(folderId));
                foreach (var item in list.Entries)
                {
                    entries.Add(item);
                }

                // Each continuation uses the cursor from the previous page, until the API reports
                // no more entries.
                while (list.HasMore)
                {
                    list = Wait(client.Files.ListFolderContinueAsync(list.Cursor));
                    foreach (var item in list.Entries)
                    {
                        entries.Add(item);
                    }
                }

                List<DropboxItem> ret = new List<DropboxItem>();
                foreach (var item in entries.Where(x => x.IsFolder))
                {
                    ret.Add(new DropboxItem(item));
                }

                foreach (var item in entries.Where(x => x.IsFile))
                {
                    ret.Add(new DropboxItem(item));
                }

                return ret.ToArray();
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Always uploads through an upload session, even for small files, and commits the last
        /// chunk with Overwrite mode. A blank targetFileName falls back to the local file name.
        /// </summary>
        public IDropboxItem Upload(string filePath, string targetFolderId, string targetFileName)
        {
            try
            {
                // A missing file fails here, on Length, before any network call is made.
                var fi = new FileInfo(filePath);
                long length = fi.Length;
                if (string.IsNullOrWhiteSpace(targetFileName))
                {
                    targetFileName = fi.Name;
                }

                global::Dropbox.Api.DropboxClient client = GetClient();

                DropboxItem item = null;
                using (Stream fileStream = fi.OpenRead())
                {
                    // Chunk size is 128 KiB (131072 = 1 << 17), matching the buffer and the
                    // per-chunk offset below; change all three together. A 300000-byte file gives
                    // ceil(2.29) = 3 chunks of 131072, 131072 and 37856 bytes. An empty file gives
                    // one empty chunk, so the session is still finished and an item is
                    // returned.
                    int chunkCount = Math.Max(1, (int)Math.Ceiling(fileStream.Length / 131072d));
                    byte[] buffer = new byte[1 << 17];
                    string sessionId = null;

                    // Starting Large File Session:

                    MemoryStream startStream = new MemoryStream(new byte[0], 0, 0);
                    UploadSessionStartResult startResult = Wait(client.Files.UploadSessionStartAsync(false, startStream));
                    sessionId = startResult.SessionId;

                    // Uploading:

                    for (int idx = 0; idx < chunkCount; idx++)
                    {
                        int bytesRead = fileStream.Read(buffer, 0, (1 << 17));
                        // The MemoryStream wraps the shared buffer directly. Each upload is waited
                        // on before the next Read overwrites that buffer.
                        using (MemoryStream stream = new MemoryStream(buffer, 0, bytesRead))
                        {
                            // The offset is the number of bytes already sent. For example, the
                            // third chunk (idx 2) starts at 2 × 131072 = 262144.
                            UploadSessionCursor cursor = new UploadSessionCursor(sessionId, (ulong)idx * (1 << 17));
                            if (idx == chunkCount - 1)
                            {
                                // Finishing Large File Session:
                                WriteMode mode = new WriteMode.Overwrite();
                                // An empty targetFolderId, the root, yields "/name". Overwrite
                                // replaces any existing file at that path.
                                CommitInfo commitInfo = new CommitInfo(targetFolderId + "/" + targetFileName, mode);
                                var res = Wait(client.Files.UploadSessionFinishAsync(cursor, commitInfo, stream));
                                item = new DropboxItem(res);
                            }
                            else
                            {
                                this.Wait(client.Files.UploadSessionAppendV2Async(cursor, false, stream));
                            }
                        }
                    }
                }

                return item;
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// itemId is a path, such as the lowercase Id of a returned item; the API's result is
        /// discarded.
        /// </summary>
        public void Delete(string itemId)
        {
            try
            {
                var client = GetClient();
                var ret = this.Wait(client.Files.DeleteAsync(itemId));
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Builds the path as targetFolderId + "/" + newFolderName with autorename off, so an empty
        /// root id gives "/newFolderName".
        /// </summary>
        public IDropboxItem CreateFolder(string targetFolderId, string newFolderName)
        {
            try
            {
                var client = GetClient();
                var folder = Wait(client.Files.CreateFolderAsync(targetFolderId + "/" + newFolderName, false));
                return new DropboxItem(folder);
            }
            catch (Exception ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Every public method routes its errors here. Clearing the cache first means a failure
        /// caused by a stale client or token is not repeated by reusing it. The method returns the
        /// exception instead of throwing so that each caller's own throw statement raises it.
        /// </summary>
        private Exception ManageException(Exception ex)
        {
            this.ClearClientCache();
            if (this.ThrowOriginalException)
            {
                return ex;
            }
            else
            {
                return new Exception(ExceptionBase.GetMessage(true, ex, 3));
            }
        }

        /// <summary>
        /// Each call creates its own HttpClient, with a 20-minute timeout per request. The token is
        /// read once here, so a later change to the file is not seen by this client instance.
        /// </summary>
        private static global::Dropbox.Api.DropboxClient GetClient(Infrastructure.IAccessTokenProvider atp)
        {
            var httpClient = new HttpClient(new WebRequestHandler())
            {
                Timeout = TimeSpan.FromMinutes(20)
            };
            DropboxClientConfig config = new DropboxClientConfig("ZalviRo Dropbox Client")
            {
                HttpClient = httpClient
            };
            return new global::Dropbox.Api.DropboxClient(atp.GetAccessToken(), config);
        }

        /// <summary>
        /// Reading the token decrypts the current user's file and may show the password dialog. The
        /// finally block runs even when reading fails; it clears the GUI helper's asked flag, so
        /// the next token read prompts again.
        /// </summary>
        private global::Dropbox.Api.DropboxClient InternalGetClient()
        {
            try
            {
                return GetClient(new AccessTokenFileProvider(PasswordHelper, ClientId, Configuration.Settings.DropboxTokensDirectoryNameSpace));
            }
            finally
            {
                if (PasswordHelper is ITokenFilePasswordHelperGui hlp)
                {
                    hlp.SetAskPasswordOnce();
                }
            }
        }
        
        private void ClearClientCache()
        {
            _lastUserId = string.Empty;
            if (_client != null)
            {
                _client.Dispose();
                _client = null;
            }
        }

        /// <summary>
        /// The cache is keyed only on user id. Given "a@x" then "b@y", the second call disposes a's
        /// client and builds b's. Two calls for "a@x" share one client, unless an error or
        /// SetPasswordHelper reset _lastUserId in between.
        /// </summary>
        private global::Dropbox.Api.DropboxClient GetClient()
        {
            if (NoCache)
            {
                return InternalGetClient();
            }

            if (PasswordHelper.UserId != _lastUserId)
            {
                ClearClientCache();
            }

            if (_client == null)
            {
                _client = InternalGetClient();
            }

            // Recorded after a successful build, so a failed InternalGetClient leaves _lastUserId
            // empty and the next call retries.
            _lastUserId = PasswordHelper.UserId;
            return _client;
        }

        /// <summary>
        /// Both branches return only after the task finishes. A faulted task surfaces as an
        /// AggregateException from Task.Wait.
        /// </summary>
        private void Wait(Task t)
        {
            if (Blocking)
            {
                t.Wait2();
            }
            else
            {
                t.WaitWithEvents();
            }
        }

        /// <summary>
        /// Same choice as the non-generic Wait, returning the task's result.
        /// </summary>
        private T Wait<T>(Task<T> t)
        {
            if (Blocking)
            {
                return t.Wait2();
            }
            else
            {
                return t.WaitWithEvents();
            }
        }
    }

    /// <summary>
    /// DropboxItem sets Folder for folders and Zero for everything else, files included; Root is
    /// never assigned there.
    /// </summary>
    [Guid("2D13A470-4884-485D-8CBE-7BABE98E96DD"), ComVisible(true)]
    public enum DropboxItemType
    {
        Zero, Root, Folder
    }

    [Guid("CDE90DD7-745D-46C1-82D8-AFE0A2AAB5D7"), ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDropboxClient
    {
        string ClientId { get; }

        ITokenFilePasswordHelper CreateTokenCache();
        string[] GetTokenCacheUsers();
        string GetTokenCacheFilePath(string userId);
        void DeleteTokenCacheUser(string userId);
        void SetCredentials(string userId, string password = null);
        void SetCredentials2(string userId, string password = null);
        void SetPasswordHelper(ITokenFilePasswordHelper hlp);
        string Me();
        string GetId(string path);
        IDropboxItem[] List(string folderId);
        IDropboxItem Upload(string filePath, string targetFolderId, string targetFileName);
        void Delete(string itemId);
    }

    [Guid("4A118EB6-B4DE-4F96-88A5-77EB0E9751CB"), ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDropboxItem
    {
        DropboxItemType Type { get; }
        string Id { get; }
        string Name { get; }
        ulong Size { get; }
    }

    /// <summary>
    /// Its Id is the entry's lowercase path, which can be passed back as a folderId, an itemId or a
    /// targetFolderId. Size stays 0 for folders.
    /// </summary>
    internal class DropboxItem : IDropboxItem
    {
        public DropboxItemType Type { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }

        public ulong Size { get; set; }

        public DropboxItem(Metadata item)
        {
            Type = (item.IsFolder) ? DropboxItemType.Folder : DropboxItemType.Zero;
            Id = item.PathLower;
            Name = item.Name;
            if (item.IsFile)
            {
                var file = item.AsFile;
                Size = file.Size;
            }
        }
    }

    /// <summary>
    /// Holds a user id and an optional SecureString password. GetPassword returns a plain copy,
    /// which GetAdditionalEntropy wipes after use.
    /// </summary>
    [Guid("0B7CF691-4330-4853-B31C-57BC9291BD5F"), ComVisible(true)]
    [ComDefaultInterface(typeof(ITokenFilePasswordHelper))]
    public class TokenFilePasswordHelper : ITokenFilePasswordHelper, IDisposable
    {
        public string UserId { get; set; }
        public SecureString Password { get; set; }

        public virtual string GetPassword()
        {
            if (Password != null)
            {
                return Password.ToNonSecureString();
            }

            return null;
        }

        /// <summary>
        /// Any previous password is disposed first, so a null argument leaves no password at all.
        /// </summary>
        public virtual void SetPassword(string password)
        {
            ClearPassword();
            if (password != null)
            {
                Password = password.ToSecureString(false);
            }
        }

        public virtual void ClearPassword()
        {
            Password?.Dispose();
            Password = null;
        }

        /// <summary>
        /// Errors from disposing the SecureString are swallowed, so Dispose never throws.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ClearPassword();
            }
            catch (Exception) { }
        }
    }

    [Guid("D31EFBB8-D374-4753-8F79-129E84096573"), ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITokenFilePasswordHelper
    {
        string UserId { get; set; }
        SecureString Password { get; set; }
        string GetPassword();
        void SetPassword(string password);
        void ClearPassword();
    }

    /// <summary>
    /// Shows a password dialog the first time GetPassword is called, then reuses that answer until
    /// ClearPassword or SetAskPasswordOnce resets _passwordAsked.
    /// </summary>
    [Guid("9815243B-C4B8-4813-AF82-7FB6AEB7DDBA"), ComVisible(true)]
    [ComDefaultInterface(typeof(ITokenFilePasswordHelper))]
    public class TokenFilePasswordHelperGui : TokenFilePasswordHelper, ITokenFilePasswordHelperGui
    {
        public bool ShowPasswordConfirmation { get; set; }

        public TokenFilePasswordHelperGui() { }

        /// <summary>
        /// Owner window for the dialog; it stays null when the parameterless constructor is used.
        /// </summary>
        IWin32Window _parent;

        public TokenFilePasswordHelperGui(IWin32Window parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// Becomes true after a confirmed dialog or a SetPassword call. While it is true,
        /// GetPassword returns the stored value without prompting.
        /// </summary>
        private bool _passwordAsked;

        /// <summary>
        /// Cancelling the dialog throws OperationCanceledException, which passes up through the
        /// token encryption or decryption to the caller.
        /// </summary>
        public override string GetPassword()
        {
            if (!_passwordAsked)
            {
                var frmPwd = new TokenFilePasswordHelperForm
                {
                    ShowPasswordConfirmation = ShowPasswordConfirmation
                };
                if (frmPwd.ShowDialog(_parent) == DialogResult.OK)
                {
                    // ClearPassword resets _passwordAsked to false, so the flag has to be set to
                    // true after it, not before.
                    ClearPassword();
                    this.Password = frmPwd.Password;
                    _passwordAsked = true;
                }
                else
                {
                    throw new OperationCanceledException();
                }
            }

            if (Password != null)
            {
                return Password.ToNonSecureString();
            }

            return null;
        }

        /// <summary>
        /// Marks the password as already given, so GetPassword will not prompt, even when password
        /// is null.
        /// </summary>
        public override void SetPassword(string password)
        {
            ClearPassword();
            if (password != null)
            {
                Password = password.ToSecureString(false);
            }
            _passwordAsked = true;
        }

        /// <summary>
        /// Clearing also forgets that the password was asked, so the next GetPassword shows the
        /// dialog.
        /// </summary>
        public override void ClearPassword()
        {
            base.ClearPassword();
            _passwordAsked = false;
        }

        public void SetAskPasswordOnce()
        {
            _passwordAsked = false;
        }
    }

    public interface ITokenFilePasswordHelperGui
    {
        void SetAskPasswordOnce();
    }

    static class Extensions
    {
        /// <summary>
        /// Checks the task every 100 ms and processes pending window messages between checks. The
        /// UI keeps responding, and other handlers can run before this returns.
        /// </summary>
        internal static void WaitWithEvents(this Task t)
        {
            while (!t.Wait(100))
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        internal static T WaitWithEvents<T>(this Task<T> t)
        {
            while (!t.Wait(100))
            {
                System.Windows.Forms.Application.DoEvents();
            }

            return t.Result;
        }

        internal static void Wait2(this Task t)
        {
            t.Wait();
        }

        internal static T Wait2<T>(this Task<T> t)
        {
            t.Wait();
            return t.Result;
        }

        /// <summary>
        /// Zeroes the array in place; a null array is ignored, which matters when Decrypt fails
        /// before plainData is assigned.
        /// </summary>
        internal static void Clear(this byte[] bytes)
        {
            if (bytes != null)
            {
                for (int i = 0; i < bytes.Length; i++)
                {
                    bytes[i] = 0;
                }
            }
        }
    }
}

namespace ZalviRo.Dropbox.Infrastructure
{
    /// <summary>
    /// Stores one access token per user as a file named after the user id. The file sits in a
    /// folder per encoded client id under the configured tokens folder. File contents are the
    /// Base64 form of DPAPI output, which uses LocalMachine scope and password-derived entropy.
    /// </summary>
    class AccessTokenFileProvider : IAccessTokenProvider
    {
        string _cachesPath;
        ITokenFilePasswordHelper _passwordHelper;

        public string UserId => _passwordHelper.UserId;
        public string CacheFilePath { get; private set; }

        /// <summary>
        /// Defaults to false, so a missing file makes GetAccessToken throw; when true, it returns
        /// null instead.
        /// </summary>
        public bool DontThrowIfAccessTokenIsMissing { get; set; }

        /// <summary>
        /// Every access token file is named as the user id
        /// </summary>
        public AccessTokenFileProvider(ITokenFilePasswordHelper passwordHelper, string clientId, string nameSpace = "zalviro.dropbox.tokens.folder")
        {
            _passwordHelper = passwordHelper;
            ISettingProperty settings = new ZalviRo.Configuration.Common.Settings();
            // The client id is encoded before use as a folder name. CreateDirectory does nothing
            // when the folder already exists.
            _cachesPath = System.IO.Path.Combine(settings.GetProperty(nameSpace), ValidNTFSFileNameHelper.Encode(clientId));
            System.IO.Directory.CreateDirectory(_cachesPath);

            // Fixed at construction, so a later change to the helper's UserId does not move this
            // path; a null UserId is treated as empty.
            CacheFilePath = BuildFilePath(_passwordHelper.UserId ?? string.Empty);
        }

        /// <summary>
        /// The user id is used verbatim as the file name, so an empty id yields the folder path
        /// itself.
        /// </summary>
        public string BuildFilePath(string user)
        {
            return System.IO.Path.Combine(_cachesPath, user);
        }

        /// <summary>
        /// Returns the names of all files in the folder, with no filtering.
        /// </summary>
        public string[] GetStoredUsers()
        {
            string[] allFiles = System.IO.Directory.GetFiles(_cachesPath, "*");
            List<string> ret = new List<string>();
            foreach (var item in allFiles)
            {
                ret.Add(new System.IO.FileInfo(item).Name);
            }
            return ret.ToArray();
        }

        /// <summary>
        /// Only the file existence check and the read happen under the mutex. Decryption runs after
        /// release because it may show the password dialog.
        /// </summary>
        public string GetAccessToken()
        {
            string szAtoken = null;
            string szEncData = null;

            using (var mtx = GetMutex())
            {
                try
                {
                    if (!System.IO.File.Exists(CacheFilePath))
                    {
                        if (DontThrowIfAccessTokenIsMissing)
                        {
                            szAtoken = null;
                        }
                        else
                        {
                            throw new Exception("User [" + this.UserId + "] has no access token. ");
                        }
                    }
                    else
                    {
                        szEncData = System.IO.File.ReadAllText(CacheFilePath);
                    }
                }
                finally
                {
                    mtx.ReleaseMutex();
                }
            }

            if (szEncData != null)
            {
                szAtoken = Decrypt(_passwordHelper, szEncData);
            }

            return szAtoken;
        }

        /// <summary>
        /// Encryption may prompt for the password, so it happens before the mutex is taken. The
        /// lock is then held only for the write or the delete.
        /// </summary>
        public void SetAccessToken(string accessToken)
        {
            string szEncData = null;
            if (accessToken != null)
            {
                szEncData = Encrypt(_passwordHelper, accessToken);
            }

            using (var mtx = GetMutex())
            {
                try
                {
                    if (accessToken == null)
                    {
                        System.IO.File.Delete(CacheFilePath);
                    }
                    else
                    {
                        System.IO.File.WriteAllText(CacheFilePath, szEncData);
                    }
                }
                finally
                {
                    mtx.ReleaseMutex();
                }
            }
        }

        /// <summary>
        /// Named mutexes cannot contain backslashes, so the path's separators become underscores.
        /// The same file therefore maps to the same mutex in every process. Callers release it and
        /// then dispose it through using.
        /// </summary>
        private Mutex GetMutex(bool lockNow = true)
        {
            return MutexTools.GetPublicNamedMutex(this.CacheFilePath.Replace('/', '_').Replace('\\', '_'), true, lockNow);
        }

        /// <summary>
        /// Entropy used whenever the helper returns no password, so such files decrypt without any
        /// password.
        /// </summary>
        static byte[] _additionalEntropy = Encoding.UTF8.GetBytes("YOUR_ADDITIONAL_ENTROPY");

        /// <summary>
        /// LocalMachine scope ties the ciphertext to this machine rather than to one Windows
        /// account. The same entropy must be supplied again to decrypt.
        /// </summary>
        private static string Encrypt(ITokenFilePasswordHelper hlp, string accessToken)
        {
            byte[] plainData = Encoding.Default.GetBytes(accessToken);
            try
            {
                return Convert.ToBase64String(System.Security.Cryptography.ProtectedData.Protect(plainData, GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine));
            }
            finally
            {
                plainData.Clear();
            }
        }

        /// <summary>
        /// A different password gives different entropy, so Unprotect throws. plainData then stays
        /// null, and Clear skips it.
        /// </summary>
        private static string Decrypt(ITokenFilePasswordHelper hlp, string s)
        {
            byte[] plainData = null;
            try
            {
                plainData = System.Security.Cryptography.ProtectedData.Unprotect(Convert.FromBase64String(s), GetAdditionalEntropy(hlp), DataProtectionScope.LocalMachine);
                return Encoding.Default.GetString(plainData);
            }
            finally
            {
                plainData.Clear();
            }
        }

        /// <summary>
        /// With a password, the entropy is the password's ToSHA1Bytes output, so the same password
        /// always gives the same entropy. The plain-text copy is wiped whether or not hashing
        /// succeeds.
        /// </summary>
        private static byte[] GetAdditionalEntropy(ITokenFilePasswordHelper hlp)
        {
            string password = null;
            try
            {
                password = hlp.GetPassword();
                if (string.IsNullOrEmpty(password))
                {
                    return _additionalEntropy;
                }
                else
                {
                    return password.ToSHA1Bytes();
                }
            }
            finally
            {
                if (password != null)
                {
                    password.Wipe();
                }
            }
        }
    }

    /// <summary>
    /// Holds a token in memory; get and set lock on the instance, so readers on other threads see
    /// the latest value.
    /// </summary>
    class AccessTokenProvider : IAccessTokenProvider
    {
        public string AccessToken { get; set; }

        public AccessTokenProvider(string accessToken = null)
        {
            this.AccessToken = accessToken;
        }

        public string GetAccessToken()
        {
            lock (this)
            {
                return this.AccessToken;
            }
        }

        public void SetAccessToken(string accessToken)
        {
            lock (this)
            {
                this.AccessToken = accessToken;
            }
        }
    }

    public interface IAccessTokenProvider
    {
        string GetAccessToken();
        void SetAccessToken(string accessToken);
    }
}

namespace ZalviRo.Dropbox.Configuration
{
    using ZalviRo.Configuration.Common;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Maps each known namespace to a function that builds its folder path. The path is computed on
    /// every GetProperty call, not stored.
    /// </summary>
    class Settings : ISettingProperty
    {
        public const string DropboxTokensDirectoryNameSpace = "zalviro.dropbox.tokens.folder";

        static ISettingsFolders _settingsFolders = new SettingsFolders();

        internal static IDictionary<string, Func<string>> MapNameSpace2FileName = new Dictionary<string, Func<string>>
        {
            { DropboxTokensDirectoryNameSpace, () => Path.Combine(_settingsFolders.GetRENRINOProgramDataFolder(), "Dropbox", "Tokens")},
        };

        /// <summary>
        /// A null name throws ArgumentNullException, and a name missing from the map throws
        /// KeyNotFoundException.
        /// </summary>
        public string GetProperty(string NameSpace)
        {
            if (NameSpace == null)
            {
                throw new ArgumentNullException(nameof(NameSpace));
            }

            Func<string> fFunc;
            if (!MapNameSpace2FileName.TryGetValue(NameSpace, out fFunc))
            {
                throw new KeyNotFoundException("Unknown namespace: " + NameSpace);
            }

            return fFunc();
        }

        /// <summary>
        /// The mapping is fixed, so writing is not supported.
        /// </summary>
        public void WriteProperty(string NameSpace, string value)
        {
            throw new NotSupportedException();
        }
    }
}

namespace ZalviRo.RENRINO.Alerts
{
    /// <summary>
    /// Turns an encrypted alert password into a SecureString, trying two decryption schemes in
    /// turn.
    /// </summary>
    class AlertsPassword
    {
        static string _szCryptKey2 = "YOUR_BASE64_AES_KEY";
        static string _szCryptIV2 = "YOUR_BASE64_AES_IV";

        public static SecureString Decrypt(string encryptedAlertPassword, string userId)
        {
            // The "!= true" catches both a null string (the ?. gives null) and a string of only
            // whitespace, and returns null for either.
            if (encryptedAlertPassword?.Any((char x) => !char.IsWhiteSpace(x)) != true)
            {
                return null;
            }

            string szPassword = null;

            try
            {
                AESProvider aesProvider = new AESProvider();

                // The first attempt uses the user id. Only a null result falls back to the fixed
                // key and IV.
                szPassword = aesProvider.Decrypt2(encryptedAlertPassword, userId);
                if (szPassword == null)
                {
                    aesProvider.Initialize(Convert.FromBase64String(_szCryptKey2), Convert.FromBase64String(_szCryptIV2));
                    szPassword = aesProvider.Decrypt(encryptedAlertPassword);
                }

                return szPassword.ToSecureString(false);
            }
            finally
            {
                // The plain-text copy is wiped even when decryption or conversion throws.
                if (szPassword != null)
                {
                    szPassword.Wipe();
                }
            }
        }
    }
}
