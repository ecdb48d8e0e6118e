// README example: starts the stand-ins (cloud storage with its sign-in endpoints, SMTP,
// the shop/subscription site) on 127.0.0.1, points the clients at them, and runs each job once.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Linq;
using MimeKit;
using Newtonsoft.Json.Linq;
using Stubs.CloudStorageService;
using Stubs.SmtpServer;
using Stubs.SubscriptionSite;
using ZalviRo.MailKit;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;
using ZalviRo.Wordpress.Client.OAuth2Client.SSD;

namespace CloudExample
{
    public static class Program
    {
        public static int Main()
        {
            using (var storage = new CloudStorageService(ConfigurationManager.AppSettings["CloudStorageFolder"]))
            using (var smtp = new SmtpServer(Path.GetFullPath(ConfigurationManager.AppSettings["SmtpFolder"])))
            using (var site = new SubscriptionSite())
            {
                storage.SignIn.AddUser("ann@example.org", "secret");
                var work = Path.Combine(Path.GetTempPath(), "cloud-example-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(work);
                var report = Path.Combine(work, "report.csv");
                File.WriteAllText(report, "region;sales\nnorth;12\nsouth;30\n");

                // OAuth2: get a token (device sign-in) and refresh it through the token manager
                AzureTokenManager.AzureDeviceAuthorizeEndpoint = storage.AzureEndpoint("devicecode");
                AzureTokenManager.AzureTokenEndpoint = storage.AzureEndpoint("token");
                var manager = new AzureTokenManager();
                var flow = manager.GetDeviceCode("tenant", null, "client", AzureTokenManager.OneDriveScopes, null).Result;
                Console.WriteLine("sign in at " + flow.VerificationUrl + " with code " + flow.UserCode);
                storage.SignIn.ApproveDevice(flow.UserCode, "ann@example.org");
                var token = manager.GetAccessToken("tenant", AzureTokenManager.AzureTokenEndpoint, "client", null, "ann", flow, null).Result;
                Console.WriteLine("token for " + token.GetUserFromToken() + ", expires " + token.ExpirationTime.ToString("u"));
                token.ExpirationTime = DateTime.UtcNow.AddMinutes(-1);
                var refreshed = new AuthorizeNativeApp().AuthorizeOrRefreshTokenIfNeededNativeApp(new AuthorizeNativeAppConfig
                {
                    OAuth2ProviderType = OAuth2ProviderType.Azure, TenantId = "tenant", ClientId = "client",
                    Scopes = AzureTokenManager.OneDriveScopes, KnownTokenData = token, TokenDataKeyInTokenDataMap = "ann",
                });
                Console.WriteLine("refreshed: new access token " + (refreshed.AccessToken != token.AccessToken) + ", expires " + refreshed.ExpirationTime.ToString("u"));

                // Dropbox: list, upload, download (from the stand-in's folder), delete
                global::Dropbox.Api.DropboxClient.ApiUrl = global::Dropbox.Api.DropboxClient.ContentUrl = storage.DropboxApiUrl;
                storage.SignIn.Token(new NameValueCollection { { "grant_type", "password" }, { "username", "ann@example.org" }, { "password", "secret" } }, out var json);
                var dropbox = new ZalviRo.Dropbox.DropboxClient("app-key", "app-secret");
                dropbox.SetCredentials("ann@example.org", "token file password");
                // stands in for the interactive CreateTokenCache sign-in: keeps the token in the user's token file
                new ZalviRo.Dropbox.Infrastructure.AccessTokenFileProvider(dropbox.PasswordHelper, dropbox.ClientId).SetAccessToken((string)JObject.Parse(json)["access_token"]);
                Console.WriteLine("dropbox user: " + dropbox.Me());
                var folder = dropbox.CreateFolder(string.Empty, "Reports");
                var uploaded = dropbox.Upload(report, folder.Id, "report.csv");
                Console.WriteLine("dropbox list " + folder.Id + ": " + string.Join(", ", dropbox.List(folder.Id).Select(i => i.Name + " (" + i.Size + " bytes)")));
                var stored = Path.Combine(storage.Folder, "Reports", "report.csv");
                Console.WriteLine("dropbox download: " + (File.ReadAllText(stored) == File.ReadAllText(report) ? "same content" : "DIFFERENT"));
                dropbox.Delete(uploaded.Id);
                Console.WriteLine("dropbox after delete: " + dropbox.List(folder.Id).Length + " item(s)");

                // Google Drive and OneDrive: the setup's OAuth2 configuration and the token file the
                // interactive sign-in leaves, then list, upload, download (from the stand-in's folder), delete
                var mimeTypes = new ZalviRo.Web.Configuration.Settings().GetProperty("zalviro.web.mimemapping.definitionsfilepath");
                if (!File.Exists(mimeTypes)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MimeTypes.xml"), mimeTypes);
                global::Google.Apis.Drive.v2.DriveService.ApiUrl = storage.GoogleDriveApiUrl;
                GoogleTokenManager.GoogleTokenEndpoint = storage.GoogleTokenEndpoint;
                var driveTokens = new ZalviRo.Google.Drive.Configuration.Settings().GetProperty("zalviro.google.drive.tokens.folder");
                Directory.CreateDirectory(driveTokens);
                new AuthorizeNativeAppConfig { OAuth2ProviderType = OAuth2ProviderType.Google, ClientId = "drive-client", ClientSecret = "drive-secret", TokenDataKeyInTokenDataMap = "drive", Scopes = "https://www.googleapis.com/auth/drive" }
                    .SaveConfig(Path.Combine(Path.GetDirectoryName(driveTokens), "OAuth2Config.dat"));
                var drive = new ZalviRo.Google.Drive.GoogleDriveClient();
                drive.SetCredentials("ann@example.org");
                var google = JObject.Parse(json);
                drive.SaveTokenData(drive.PasswordHelper, new TokenData(OAuth2ProviderType.Google)
                {
                    ClientId = "drive-client", ClientSecret = "drive-secret", Scopes = "https://www.googleapis.com/auth/drive", ExpirationTime = DateTime.UtcNow.AddHours(1),
                    AccessToken = (string)google["access_token"], OpenIdToken = (string)google["id_token"], RefreshToken = (string)google["refresh_token"],
                });
                Console.WriteLine("drive user: " + drive.Me());
                var driveItem = drive.Upload(report, "root", "drive-report.csv");
                Console.WriteLine("drive list root: " + string.Join(", ", drive.List("root").Select(i => i.Title + " (" + i.Size + " bytes)")));
                Console.WriteLine("drive download: " + (File.ReadAllText(Path.Combine(storage.Folder, "drive-report.csv")) == File.ReadAllText(report) ? "same content" : "DIFFERENT"));
                drive.Delete(driveItem.Id);
                Console.WriteLine("drive after delete: " + drive.List("root").Count(i => i.Title == "drive-report.csv") + " item(s) named drive-report.csv");

                global::Microsoft.Graph.GraphServiceClient.ApiUrl = storage.GraphApiUrl;
                var oneDriveTokens = new ZalviRo.MS.OneDrive.Configuration.Settings().GetProperty("zalviro.ms.onedrive.tokens.folder");
                Directory.CreateDirectory(oneDriveTokens);
                new AuthorizeNativeAppConfig { OAuth2ProviderType = OAuth2ProviderType.Azure, TenantId = "tenant", ClientId = "client", TokenDataKeyInTokenDataMap = "onedrive", Scopes = AzureTokenManager.OneDriveScopes }
                    .SaveConfig(Path.Combine(Path.GetDirectoryName(oneDriveTokens), "OAuth2Config.dat"));
                var oneDrive = new ZalviRo.MS.OneDrive.OneDriveClient();
                oneDrive.SetCredentials("ann@example.org", "token file password");
                new ZalviRo.MS.OneDrive.TokenHlp(oneDrive.PasswordHelper).SaveTokenData(oneDrive.PasswordHelper, refreshed);
                Console.WriteLine("onedrive user: " + oneDrive.Me());
                var oneDriveItem = oneDrive.Upload(report, "root", "onedrive-report.csv");
                Console.WriteLine("onedrive list root: " + string.Join(", ", oneDrive.List("root").Select(i => i.Display)));
                Console.WriteLine("onedrive download: " + (File.ReadAllText(Path.Combine(storage.Folder, "onedrive-report.csv")) == File.ReadAllText(report) ? "same content" : "DIFFERENT"));
                oneDrive.Delete(oneDriveItem.Id);
                Console.WriteLine("onedrive after delete: " + oneDrive.List("root").Count(i => i.Name == "onedrive-report.csv") + " item(s) named onedrive-report.csv");

                // Mail: send with an attachment, read it back from the SMTP stand-in's file
                new MailKitHelper().SendMail(new MailKitHelperConfig
                {
                    Host = "127.0.0.1", Port = smtp.Port, EMail = "ann@example.org", AccessToken = refreshed.AccessToken,
                    From = "ann@example.org", To = new object[] { "bob@example.org" }, Subject = "Sales report",
                    Body = "The report is attached.", Attachments = new object[] { report },
                });
                var file = smtp.Messages().Last();
                var message = MimeMessage.Load(file);
                Console.WriteLine("mail in " + file + ": \"" + message.Subject + "\" to " + message.To + ", attachment " + message.Attachments.OfType<MimePart>().Single().FileName);

                // Subscription: the shop site stand-in refuses, so the check answers "not subscribed"
                var ssd = new SSDClientFactory().Create(site.Host, "client", "secret", "http", site.Port, new HeadlessBrowser());
                try
                {
                    ssd.GetSusbscriptionInfo("42");
                    Console.WriteLine("subscription: subscribed");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("subscription: not subscribed (" + ex.Message.Trim() + ")");
                }
            }
            return 0;
        }
    }

    /// <summary>
    /// Signs in as a browser would, without one: opens the site's authorize page and follows it to
    /// the redirect, whose query holds the code (or the site's refusal).
    /// </summary>
    internal class HeadlessBrowser : ZalviRo.Wordpress.Client.OAuth2Client.Tokens.IAuthorizationCodeProvider
    {
        public bool AlwaysForceLogin { get; set; }
        public string RedirectUri { get; set; } = "http://127.0.0.1/callback";

        public string GetCode(ZalviRo.Wordpress.Client.OAuth2Client.OAuthClient oauthClient, string scope, bool forceLogin = false)
        {
            using (var http = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false }))
            {
                var location = http.GetAsync(oauthClient.BuildAuthorizeUrl(scope, RedirectUri, "state", forceLogin)).Result.Headers.Location;
                var query = System.Web.HttpUtility.ParseQueryString(location?.Query ?? string.Empty);
                if (query["code"] == null)
                    throw new ZalviRo.Wordpress.Client.OAuth2Client.OAuthException("The sign-in was refused.") { Error = query["error"], ErrorDescription = query["error_description"] };
                return query["code"];
            }
        }

        public string GetCode(ZalviRo.Wordpress.Client.OAuth2Client.OAuthClient oauthClient, string scope, string wpLoginPage) => GetCode(oauthClient, scope);
    }
}
