/*
 * Lets a client browse a remote tree of menus, folders and files through a SOAP web service, and
 * download or upload file contents. WebMenuBrowser keeps the navigation state: the top-level
 * menus, the items currently listed, and a WebMenuPath stack of the items opened so far. It sends
 * every server request through WebMenuConsumer. OpenAsync with a server, or GetItemInfosAsync with
 * a server, must run first because they set the endpoint and credentials, and only OpenAsync
 * creates the path that navigation uses. WebMenuConsumer builds a new service client per request,
 * turns event-based completions into tasks, and maps HTTP 401 answers to InvalidUserException or
 * InvalidAuthenticationType; WebMenuBrowser answers these by raising Authenticate or
 * AuthModeChange and retrying.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using ZalviRo.Builder.WFVManager.WebMenuBrowserSvc;
using System.ServiceModel;
using System.ServiceModel.Security;

namespace ZalviRo.Builder.WFVManager
{
    public class WebMenuBrowser
    {
        /// <summary>
        /// Top-level menus. RefreshItemsAsync shows them again whenever the path is empty.
        /// </summary>
        private WebMenuBrowserSvc.ZalviRoMenuItem[] _menus;
        /// <summary>
        /// Items currently listed. FindOrCreate searches this array, so it stays null until
        /// OpenAsync has succeeded.
        /// </summary>
        private WebMenuBrowserSvc.ZalviRoMenuItem[] _items;
        /// <summary>
        /// Created once in the constructor and reused. Each OpenAsync or GetItemInfosAsync with a
        /// server overwrites its endpoint and credentials.
        /// </summary>
        private WebMenuConsumer _consumer;
        /// <summary>
        /// Stays null until OpenAsync succeeds. Navigation, CanGoBack and CurrentPath all read it.
        /// </summary>
        private WebMenuPath _path;
        private ItemInfos _infos;

        /// <summary>
        /// Item that the parameterless GetItemInfosAsync asks the server about. Only the caller
        /// sets it.
        /// </summary>
        public WebMenuBrowserSvc.ZalviRoMenuItem Selected { get; set; }
        public BrowseMode Mode { get { return _consumer.Options.mode; } }

        /// <summary>
        /// A handler may set UserName and Password on the consumer. Returning true makes OpenAsync
        /// or GetItemInfosAsync retry the request, and false ends the loop with a null result.
        /// </summary>
        public delegate bool AuthenticateMethod(WebMenuConsumer consumer);
        public event AuthenticateMethod Authenticate;

        /// <summary>
        /// Raised once the consumer has switched to the scheme the server demanded and cleared the
        /// stored user name and password.
        /// </summary>
        public delegate void AuthModeChangeMethod(HttpClientCredentialType authMode);
        public event AuthModeChangeMethod AuthModeChange;

        /// <summary>
        /// Raised before server requests from OpenAsync and GetItemInfosAsync, and from
        /// RefreshItemsAsync only when it actually fetches. Downloads and uploads do not raise it.
        /// </summary>
        public event Action BeforeAsync;

        public string CurrentPath()
        {
            return _path.ToString();
        }

        public bool CanGoBack()
        {
            return _path.Current() != null;
        }

        public bool CanDoAction()
        {
            // In save mode an action needs a target folder: it is allowed only while the open item
            // is a Folder or SharedFolder, so at the top level it returns false. All other modes
            // always allow it.
            if (BrowseMode.save == Mode)
            {
                var current = _path.Current();
                return current != null && (ZalviroMenuItemType.SharedFolder == current.ItemType || ZalviroMenuItemType.Folder == current.ItemType);
            }

            return true;
        }

        public ItemInfos LastItemInfos()
        {
            return _infos;
        }

        /// <summary>
        /// Replaces the consumer's empty browseItemType array with a one-element array whose entry
        /// is the type's default value. The extension filter falls back to .wfv when no extensions
        /// are given.
        /// </summary>
        public WebMenuBrowser(BrowseMode mode, string[] customFileExtension = null)
        {
            _consumer = new WebMenuConsumer();
            _consumer.Options.mode = mode;
            _consumer.Options.browseItemType = new BrowseItemType[1];
            _consumer.Options.extensionFile = customFileExtension == null ? new string[1] { ".wfv" } : customFileExtension;
        }

        /// <summary>
        /// Only stores settings on the shared consumer; no request is sent here.
        /// </summary>
        private void InitializeConsumer(string server, HttpClientCredentialType credentialType, string username, string password, bool useDefaultCredentials)
        {
            _consumer.SetEndpointServer(server);
            _consumer.CredentialType = credentialType;
            _consumer.UserName = username;
            _consumer.Password = password;
            _consumer.UseDefaultCredentials = useDefaultCredentials;
        }

        /// <summary>
        /// Returns whether the caller's loop should retry. Consumer exceptions other than the two
        /// auth cases are rethrown.
        /// </summary>
        private bool ManageException(WebMenuConsumerException ex)
        {
            // The rejected credentials were for the right scheme, so the Authenticate handler
            // decides whether to retry. With no handler the loop stops.
            if (ex is InvalidUserException)
            {
                if (Authenticate != null)
                    return Authenticate(_consumer);
                else
                    return false;
            }
            else if (ex is InvalidAuthenticationType)
            {
                // The server wants another scheme. The consumer switches to it and drops the old
                // user name and password, so they are not sent with the new scheme.
                HttpClientCredentialType requiredType = (ex as InvalidAuthenticationType).RequiredType;
                _consumer.CredentialType = requiredType;
                _consumer.UserName = null;
                _consumer.Password = null;
                if (AuthModeChange != null)
                    AuthModeChange(requiredType);
                // Windows retries at once: with UserName cleared, SetClientCredential falls back
                // to default credentials. Basic and Digest first need the Authenticate handler to
                // supply a user name and password.
                if ( HttpClientCredentialType.Windows != requiredType)
                {
                    if (Authenticate != null)
                        return Authenticate(_consumer);
                    else
                        return false;
                }
                else
                    return true;
            }
            else
            {
                // For example, ServerNullException when no endpoint is set reaches the caller
                // unchanged.
                throw ex;
            }
        }

        // client interface

        private async Task<WebMenuBrowserSvc.ZalviRoMenuItem[]> RefreshItemsAsync()
        {
            // Picks the source of the listing. An empty path gives _menus. A browsable item with
            // no cached children is fetched from the server. Otherwise the item's own MenuItems
            // are used. The fetched array goes only into _items, not onto the item, so opening it
            // again fetches again. Failures here are not retried.
            WebMenuBrowserSvc.ZalviRoMenuItem current = _path.Current();
            if (current != null)
            {
                if (current.CanBrowse && current.MenuItems == null)
                {
                    if (BeforeAsync != null)
                        BeforeAsync();
                    _items = await _consumer.GetMenuItemsAsync(current);
                }
                else
                    _items = current.MenuItems;
            }
            else
                _items = _menus;
            return _items;
        }

        public async Task<WebMenuBrowserSvc.ZalviRoMenuItem[]> OpenAsync(string server, string path, HttpClientCredentialType credentialType, string username, string password, bool useDefaultCredentials)
        {
            InitializeConsumer(server, credentialType, username, password, useDefaultCredentials);
            if (BeforeAsync != null)
                BeforeAsync();
            // Cleared so that the loop condition can tell a successful load from a failed one.
            _menus = null;
            _items = null;
            bool retry = true;
            var queryString = path;
            // Repeats until the menus are loaded or ManageException says to stop. On a stop, the
            // method returns _items, which is still null.
            while (retry && _menus == null)
            {
                try
                {
                    if (string.IsNullOrEmpty(queryString))
                    {
                        // A null item asks the server for the root menus, and the path starts
                        // empty.
                        _menus = await _consumer.GetMenuItemsAsync(null);
                        _items = _menus;
                        _path = new WebMenuPath();
                    }
                    else
                    {
                        // The server returns the top menus, the items at that location and the
                        // chain of items leading there. That chain seeds the path, so BackAsync
                        // can climb from the deep location.
                        var infos = await _consumer.GetBrowseInfosAsync(queryString);
                        _menus = infos.menus;
                        _items = infos.currItems;
                        _path = new WebMenuPath(infos.pathItems);
                    }
                }
                catch (WebMenuConsumerException ex)
                {
                    retry = ManageException(ex);
                }
                catch (Exception ex)
                {
                    // A non-auth failure with a query string retries once from the root:
                    // queryString becomes null and the next pass loads the root menus. A failure
                    // at the root is rethrown.
                    if (string.IsNullOrEmpty(queryString))
                        throw ex;
                    queryString = null;
                }
            }
            return _items;
        }

        /// <summary>
        /// Files and other non-browsable items leave the path unchanged and return null.
        /// </summary>
        public async Task<WebMenuBrowserSvc.ZalviRoMenuItem[]> OpenAsync(WebMenuBrowserSvc.ZalviRoMenuItem item)
        {
            if (item.CanBrowse)
            {
                _path.MoveDown(item);
                return await RefreshItemsAsync();
            }
            else
                return null;
        }

        public async Task<WebMenuBrowserSvc.ZalviRoMenuItem[]> BackAsync()
        {
            // At the root, MoveUp does nothing, so this simply lists the top menus again.
            _path.MoveUp();
            return await RefreshItemsAsync();
        }

        /// <summary>
        /// Same retry loop as OpenAsync, for a single item named by a query string. There is no
        /// fallback for other exceptions, and the result is null if retrying stops.
        /// </summary>
        public async Task<ItemInfos> GetItemInfosAsync(string server, string path, HttpClientCredentialType credentialType, string username, string password, bool useDefaultCredentials)
        {
            InitializeConsumer(server, credentialType, username, password, useDefaultCredentials);
            if (BeforeAsync != null)
                BeforeAsync();
            ItemInfos infos = null;
            bool retry = true;
            while (retry && infos == null)
            {
                try
                {
                    infos = await _consumer.GetItemInfosAsync(path);
                }
                catch (WebMenuConsumerException ex)
                {
                    retry = ManageException(ex);
                }
            }
            return infos;
        }

        public async Task<ItemInfos> GetItemInfosAsync()
        {
            if (BeforeAsync != null)
                BeforeAsync();
            // Uses Selected. There is no auth retry here; exceptions propagate to the caller.
            return await _consumer.GetItemInfosAsync(Selected);
        }

        public async Task<byte[]> DownloadWFVAsync(ItemInfos infos)
        {
            // A null infos returns null without contacting the server.
            if (infos != null)
                return await _consumer.DownloadWFVAsync(infos.QueryString);
            else
                return null;
        }

        public async Task UploadWFVAsync(byte[] data, ItemInfos infos)
        {
            // Goes to the WFV upload operation; a null infos sends nothing.
            if (infos != null)
                await _consumer.UploadWFVAsync(data, infos.QueryString);
        }

        public async Task UploadAsync(byte[] data, ItemInfos infos)
        {
            // Passes isWfv false, so the consumer uses the other upload operation instead of the
            // WFV one.
            if (infos != null)
                await _consumer.UploadAsync(data, infos.QueryString, false);
        }

        public WebMenuBrowserSvc.ZalviRoMenuItem FindOrCreate(string itemName)
        {
            // Matches on DisplayName among the items currently listed.
            var item = _items.FirstOrDefault(it => it.DisplayName == itemName);
            // With no match inside a menu, a local File item is built that the server never sees.
            // At the top level with no match, null is returned.
            if (item == null && _path.First() != null)
            {
                var menuID = _path.First().ItemID;
                var id = _path.Current().ItemID;
                var groupSharedFolder = _path.Current().GroupSharedFolder;
                var relPath = _path.Current().RelPath;
                // Example: relPath "docs" and name "a.wfv" give "docs/a.wfv"; an empty relPath
                // gives just "a.wfv".
                var newRelPath = string.IsNullOrEmpty(relPath) ? itemName : relPath + "/" + itemName;
                // ItemID and GroupSharedFolder come from the open folder, and MenuID comes from
                // the first item on the path.
                item = new WebMenuBrowserSvc.ZalviRoMenuItem { CanBrowse = false, CssClass = null, DisplayName = itemName, ItemID = id, ItemName = itemName, ItemType = ZalviroMenuItemType.File, GroupSharedFolder = groupSharedFolder, MenuID = menuID, MenuItems = null, RelPath = newRelPath };
                return item;
            }
            return item;
        }
    }    

    /// <summary>
    /// Base type that WebMenuBrowser.ManageException inspects. Only its auth subclasses lead to a
    /// retry.
    /// </summary>
    public class WebMenuConsumerException : Exception
    {
        public WebMenuConsumerException() : base()
        {
        }

        public WebMenuConsumerException(string message) : base(message)
        {
        }

        public WebMenuConsumerException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class ServerNullException : WebMenuConsumerException
    {
        /// <summary>
        /// Thrown by CreateSoapClient before any request when SetEndpointServer has not been
        /// called.
        /// </summary>
        public ServerNullException() : base("The operation cannot be completed because end point server has not been set.")
        {
        }
    }

    public class InvalidUserException : WebMenuConsumerException
    {
        public InvalidUserException() : base("Invalid User/Password.")
        {
        }
    }

    public class InvalidAuthenticationType : WebMenuConsumerException
    {
        /// <summary>
        /// Scheme read from the server's WWW-Authenticate header.
        /// </summary>
        public HttpClientCredentialType RequiredType { get; private set; }

        public InvalidAuthenticationType(HttpClientCredentialType requiredType, Exception innerException) : base("Invalid Authentication Type", innerException)
        {
            RequiredType = requiredType;
        }
    }

    public class WebMenusBrowserServiceClient : WebMenusBrowserService
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            var request = (HttpWebRequest)base.GetWebRequest(uri);
            // The connection is closed after each response instead of being kept for later
            // requests.
            request.KeepAlive = false;
            return request;
        }
    }

    public class WebMenuConsumer
    {
        public static readonly string WebServicePath = "/WebMenusBrowserService.asmx";

        private Uri _uri;

        public HttpClientCredentialType CredentialType { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public WebMenuBrowserSvc.BrowseOptions Options { get; set; }

        public bool UseDefaultCredentials { get; set; }

        public void SetEndpointServer(string server)
        {
            _uri = new Uri(server + WebServicePath);
        }

        public string GetEndpointHost()
        {
            return _uri.Scheme+"://"+_uri.Host + ":" + _uri.Port;
        }

        public WebMenuConsumer()
        {
            _uri = null;
            // Defaults to Windows authentication with the process's default credentials.
            CredentialType = HttpClientCredentialType.Windows;
            UserName = null;
            Password = null;
            UseDefaultCredentials = true;
            Options = new WebMenuBrowserSvc.BrowseOptions();
            Options.mode = BrowseMode.open;
            Options.browseItemType = new BrowseItemType[0]; // all
        }

        /// <summary>
        /// Only HTTP 401 answers are translated. The scheme comes from the start of the
        /// WWW-Authenticate value, so with several challenges the first one listed decides.
        /// Example: CredentialType Windows and a header starting "Basic" give
        /// InvalidAuthenticationType(Basic). A header starting "Negotiate" gives
        /// InvalidUserException, because that scheme is already in use. Other statuses and unknown
        /// schemes return the WebException itself.
        /// </summary>
        private Exception ManageException(WebException ex)
        {
            HttpClientCredentialType requiredType = HttpClientCredentialType.None;
            var response = ex.Response as HttpWebResponse;
            if (response != null && response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                if (response.Headers["WWW-Authenticate"].StartsWith("Negotiate"))
                    requiredType = HttpClientCredentialType.Windows;
                if (response.Headers["WWW-Authenticate"].StartsWith("Digest"))
                    requiredType = HttpClientCredentialType.Digest;
                if (response.Headers["WWW-Authenticate"].StartsWith("Basic"))
                    requiredType = HttpClientCredentialType.Basic;
            }

            if (requiredType == HttpClientCredentialType.None)
                return ex;
            else if (requiredType == CredentialType)
                return new InvalidUserException();
            else
                return new InvalidAuthenticationType(requiredType, ex);
        }

        private Exception ManageException(MessageSecurityException ex)
        {
            // Security errors that wrap a WebException get the same 401 analysis; other security
            // errors pass through unchanged.
            var exception = ex.InnerException as WebException;
            if (exception != null)
                return ManageException(exception);
            return ex;
        }

        private Exception ManageException(EndpointNotFoundException ex)
        {
            // The inner cause is thrown instead when there is one.
            return ex.InnerException ?? ex;
        }

        private Exception ManageException(Exception ex)
        {
            return ex.InnerException ?? ex;
        }

        private WebMenuBrowserSvc.WebMenusBrowserService CreateSoapClient()
        {
            return CreateSoapClient(1048576); // 1 Mo
        }

        private WebMenuBrowserSvc.WebMenusBrowserService CreateSoapClient(long maxMessageSize)
        {
            // Each call returns a new client, which callers dispose in a using block once the
            // awaited call completes.
            if (null == _uri)
                throw new ServerNullException();
            var client = new WebMenusBrowserServiceClient();
            client.Url = _uri.ToString();
            // Connections authenticated for one request are not shared with other requests.
            client.UnsafeAuthenticatedConnectionSharing = false;
            return client;
        }

        private void SetClientCredential(WebMenuBrowserSvc.WebMenusBrowserService client)
        {
            switch (CredentialType)
            {
                // Basic and Digest always send an explicit NetworkCredential, even when UserName
                // is null.
                case HttpClientCredentialType.Basic:
                case HttpClientCredentialType.Digest:
                    client.Credentials = new NetworkCredential(UserName, Password);
                    break;
                case HttpClientCredentialType.Windows:
                    // Windows uses an explicit user when one is set, and otherwise the
                    // default-credentials flag.
                    if (!string.IsNullOrEmpty(UserName))
                    {
                        client.Credentials = new NetworkCredential(UserName, Password);
                    }
                    else
                    {
                        client.UseDefaultCredentials = UseDefaultCredentials;
                    }
                    break;
                // Any other credential type fails here, before a request is sent.
                default:
                    throw new NotImplementedException();
            }
        }

        private void RequestCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The TaskCompletionSource arrives as the userState passed when the call started. This
            // overload serves calls with no result and completes with true.
            var source = e.UserState as TaskCompletionSource<Boolean>;
            if (e.Cancelled)
                source.SetCanceled();
            else if (e.Error != null)
                source.SetException(e.Error);
            else
                source.SetResult(true);
        }

        private void RequestCompleted<T>(object sender, AsyncCompletedEventArgs e)
        {
            // Each generated completion args type has its own Result property, so it is read by
            // reflection. T must match the source created by the caller.
            var source = e.UserState as TaskCompletionSource<T>;
            if (e.Cancelled)
                source.SetCanceled();
            else if (e.Error != null)
                source.SetException(e.Error);
            else
                source.SetResult((T)e.GetType().GetProperty("Result").GetValue(e)); // dynamic will works but slower
        }

        public async Task<BrowseInfos> GetBrowseInfosAsync(string queryString)
        {
            try
            {
                // Every request method follows this pattern: new client, credentials, a completion
                // handler, then a call carrying the source as state. Errors surface at the await
                // and are translated by the typed catches below; other exception types pass
                // through unchanged.
                using (var client = CreateSoapClient())
                {
                    SetClientCredential(client);
                    var source = new TaskCompletionSource<BrowseInfos>();
                    client.GetBrowseInfosFromQSCompleted += RequestCompleted<BrowseInfos>;
                    client.GetBrowseInfosFromQSAsync(queryString, Options, source);
                    return await source.Task;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// A null item asks for the root menus; OpenAsync relies on this.
        /// </summary>
        public async Task<ZalviRoMenuItem[]> GetMenuItemsAsync(WebMenuBrowserSvc.ZalviRoMenuItem item)
        {
            try
            {
                using (var client = CreateSoapClient())
                {
                    SetClientCredential(client);
                    var source = new TaskCompletionSource<WebMenuBrowserSvc.ZalviRoMenuItem[]>();
                    client.GetMenuItemsCompleted += RequestCompleted<WebMenuBrowserSvc.ZalviRoMenuItem[]>;
                    client.GetMenuItemsAsync(item, Options, source);
                    return await source.Task;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        /// <summary>
        /// Describes a menu item object; the overload below takes a query string instead.
        /// </summary>
        public async Task<ItemInfos> GetItemInfosAsync(WebMenuBrowserSvc.ZalviRoMenuItem item)
        {
            try
            {
                using (var client = CreateSoapClient())
                {
                    SetClientCredential(client);
                    var source = new TaskCompletionSource<ItemInfos>();
                    client.GetItemInfosCompleted += RequestCompleted<ItemInfos>;
                    client.GetItemInfosAsync(item, Options, source);
                    return await source.Task;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        public async Task<ItemInfos> GetItemInfosAsync(string queryString)
        {
            try
            {
                using (var client = CreateSoapClient())
                {
                    SetClientCredential(client);
                    var source = new TaskCompletionSource<ItemInfos>();
                    client.GetItemInfosFromQSCompleted += RequestCompleted<ItemInfos>;
                    client.GetItemInfosFromQSAsync(queryString, Options, source);
                    return await source.Task;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        public async Task<byte[]> DownloadWFVAsync(string queryString)
        {
            try
            {
                // set the maximum size to 15 Mo
                using (var client = CreateSoapClient(15728640))
                {
                    SetClientCredential(client);
                    // Downloads and uploads initialize the provider the same way, and the reply is
                    // decrypted with it.
                    var crypto = new Security.Cryptography.AESProvider();
                    crypto.Initialize("CRYPTO_PASSWORD_PLACEHOLDER", "CRYPTO_SALT_PLACEHOLDER");

                    // The UTC time in sortable ISO 8601 form ("s", no time zone) is sent encrypted
                    // along with the encrypted query string.
                    var timestamp = crypto.Encrypt(DateTime.UtcNow.ToString("s"));
                    var qs = crypto.Encrypt(queryString);
                    var source = new TaskCompletionSource<String>();
                    client._GWFV_Completed += RequestCompleted<String>;
                    client._GWFV_Async(timestamp, qs, source);
                    var encryptedData = await source.Task;
                    // The service returns the file as an encrypted string, and it is decrypted
                    // back into raw bytes.
                    var data = crypto.DecryptBytes(encryptedData);

                    return data;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        public async Task UploadAsync(byte[] data, string queryString, bool isWfv = true)
        {
            try
            {
                using (var client = CreateSoapClient())
                {
                    SetClientCredential(client);
                    var crypto = new Security.Cryptography.AESProvider();
                    crypto.Initialize("CRYPTO_PASSWORD_PLACEHOLDER", "CRYPTO_SALT_PLACEHOLDER");

                    var timestamp = crypto.Encrypt(DateTime.UtcNow.ToString("s"));
                    var qs = crypto.Encrypt(queryString);
                    // The payload is encrypted the same way as the timestamp and the query string.
                    var encryptedData = crypto.EncryptBytes(data);
                    var source = new TaskCompletionSource<bool>();
                    // isWfv selects the WFV save operation or the other upload operation. Both
                    // complete through the non-generic RequestCompleted.
                    if (isWfv)
                    {
                        client._SWFV_Completed += RequestCompleted;
                        client._SWFV_Async(timestamp, qs, encryptedData, source);
                    }
                    else
                    {
                        client._SFMT_Completed += RequestCompleted;
                        client._SFMT_Async(timestamp, qs, encryptedData, source);
                    }
                    await source.Task;
                }
            }
            catch (MessageSecurityException ex)
            {
                throw ManageException(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                throw ManageException(ex);
            }
            catch (WebException ex)
            {
                throw ManageException(ex);
            }
        }

        public async Task UploadWFVAsync(byte[] data, string queryString)
        {
            await UploadAsync(data, queryString, true);
        }
    }


    // WebMenus navigation

    internal class WebMenuPath
    {
        /// <summary>
        /// The first entry is the top-level menu and the last entry is the open item. An empty list
        /// means the root listing.
        /// </summary>
        private List<WebMenuBrowserSvc.ZalviRoMenuItem> _path;

        public WebMenuPath()
        {
            _path = new List<WebMenuBrowserSvc.ZalviRoMenuItem>();
        }

        public WebMenuPath(WebMenuBrowserSvc.ZalviRoMenuItem[] path)
        {
            // Copies the array, so later moves do not change the caller's array. A null array
            // throws.
            _path = new List<WebMenuBrowserSvc.ZalviRoMenuItem>(path);
        }

        public void MoveDown(WebMenuBrowserSvc.ZalviRoMenuItem item)
        {
            _path.Add(item);
        }

        public void MoveUp()
        {
            // At the root there is nothing to remove, and the call does nothing.
            if (_path.Count > 0)
            {
                _path.Remove(_path.Last());
            }
        }

        public WebMenuBrowserSvc.ZalviRoMenuItem Current()
        {
            // Returns null when the path is empty; CanGoBack and RefreshItemsAsync test for this.
            return _path.LastOrDefault();
        }

        public WebMenuBrowserSvc.ZalviRoMenuItem First()
        {
            // The menu the path starts in, which FindOrCreate uses for MenuID. It is null at the
            // root.
            return _path.FirstOrDefault();
        }

        public override string ToString()
        {
            // Example: items "Docs" then "Plans" give "/Docs/Plans", and an empty path gives "/".
            var path = _path.Select(m => m.DisplayName).ToArray();
            return "/" + string.Join("/", path);
        }
    }
}
