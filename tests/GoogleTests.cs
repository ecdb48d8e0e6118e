using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Google.Apis.Drive.v2;
using Newtonsoft.Json.Linq;
using Stubs.CloudStorageService;
using ZalviRo.Google.Drive;
using ZalviRo.OAuth2.Client;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;
using Google.Apis.Bigquery.v2;
using Xunit;
using ZalviRo.Core.Strings;
using ZalviRo.Google.BigQuery.DVWeb;

namespace Backend.Tests
{
    [Collection("cloud endpoints")] // the clients' endpoints are static settings: one test at a time
    public class GoogleTests
    {
        [Fact]
        public void AnAuthorizationCodeGivesARefreshTokenThatSignsInAgain()
        {
            BigqueryService.StandInFolder = Path.Combine(Path.GetTempPath(), "bq-" + Guid.NewGuid().ToString("N"));
            var helper = new RefreshTokenHelper();
            var refreshToken = helper.GenerateRefreshToken("client-id", "secret".ToSecureString(), "code-from-the-browser");

            Assert.StartsWith("standin-refresh-", refreshToken.ToNonSecureString());
            Assert.NotNull(helper.GetProjects("client-id", "secret".ToSecureString(), refreshToken));
        }

        [Fact]
        public void AServiceProviderWithoutAnAuthorizationProviderSignsInWithTheUsersCode()
        {
            var provider = new ZalviRo.Google.GoogleServiceProviderWithIAuthorizationState<DriveService>("client-id", "secret".ToSecureString(),
                new ZalviRo.Google.InfraStructure.ProvideAuthorizationCodeWithPredefinedCode("code-from-the-browser".ToSecureString()));
            // what each request of the service does first
            ((Google.Apis.Authentication.OAuth2.IAuthenticator)provider.GetService().HttpClientInitializer).LoadAccessToken();

            Assert.StartsWith("standin-refresh-", provider.RefreshToken.ToNonSecureString());
        }

        [Fact]
        public void Drive_lists_uploads_and_deletes()
        {
            using (var storage = new CloudStorageService(Path.Combine(Path.GetTempPath(), "drive-" + Guid.NewGuid().ToString("N"))))
            {
                storage.SignIn.AddUser("ann@example.org", "secret");
                DriveService.ApiUrl = storage.GoogleDriveApiUrl;
                GoogleTokenManager.GoogleTokenEndpoint = storage.GoogleTokenEndpoint;
                // the setup's OAuth2 configuration, then the token file the interactive sign-in leaves
                var tokens = new ZalviRo.Google.Drive.Configuration.Settings().GetProperty("zalviro.google.drive.tokens.folder");
                Directory.CreateDirectory(tokens);
                new AuthorizeNativeAppConfig { OAuth2ProviderType = OAuth2ProviderType.Google, ClientId = "drive-client", ClientSecret = "drive-secret", TokenDataKeyInTokenDataMap = "drive", Scopes = DriveService.Scope.Drive }
                    .SaveConfig(Path.Combine(Path.GetDirectoryName(tokens), "OAuth2Config.dat"));
                storage.SignIn.Token(new NameValueCollection { { "grant_type", "password" }, { "username", "ann@example.org" }, { "password", "secret" } }, out var json);
                var mimeTypes = new ZalviRo.Web.Configuration.Settings().GetProperty("zalviro.web.mimemapping.definitionsfilepath");
                if (!File.Exists(mimeTypes)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MimeTypes.xml"), mimeTypes);
                var client = new GoogleDriveClient();
                client.SetCredentials("ann@example.org");
                client.SaveTokenData(client.PasswordHelper, new TokenData(OAuth2ProviderType.Google)
                {
                    ClientId = "drive-client", ClientSecret = "drive-secret", Scopes = DriveService.Scope.Drive, AccessToken = (string)JObject.Parse(json)["access_token"], OpenIdToken = (string)JObject.Parse(json)["id_token"], RefreshToken = (string)JObject.Parse(json)["refresh_token"], ExpirationTime = DateTime.UtcNow.AddHours(1),
                });
                var file = Path.Combine(storage.Folder, "..", Guid.NewGuid().ToString("N") + ".csv");
                File.WriteAllBytes(file, Enumerable.Range(0, 700000).Select(i => (byte)i).ToArray());

                Assert.Equal("ann@example.org", client.Me());
                var item = client.Upload(file, "root", "march.csv");
                var listed = Assert.Single(client.List("root"));

                Assert.Equal("march.csv", listed.Title);
                Assert.Equal(700000L, listed.Size);
                Assert.Equal(item.Id, client.GetId("/march.csv"));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(storage.Folder, "march.csv")));
                client.Delete(item.Id);
                Assert.Empty(client.List("root"));
            }
        }
        [Fact]
        public void Docs_upload_creates_the_folders_then_replaces_the_pdf()
        {
            using (var storage = new CloudStorageService(Path.Combine(Path.GetTempPath(), "docs-" + Guid.NewGuid().ToString("N"))))
            {
                storage.SignIn.AddUser("ann@example.org", "secret");
                Google.GData.Documents.DocumentsListQuery.documentsBaseUri = storage.GDataDocumentsUrl;
                Google.GData.Client.Service.ClientLoginUrl = storage.GoogleTokenEndpoint;
                var mimeTypes = new ZalviRo.Web.Configuration.Settings().GetProperty("zalviro.web.mimemapping.definitionsfilepath");
                if (!File.Exists(mimeTypes)) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MimeTypes.xml"), mimeTypes);
                var file = Path.Combine(storage.Folder, "..", Guid.NewGuid().ToString("N") + ".pdf");
                var password = new ZalviRo.Security.Cryptography.AESProvider().Encrypt2("secret", "ann@example.org");
                var upload = new DraleLio.ZalviRoUpload();

                File.WriteAllText(file, "first");
                upload.UploadDocument("ann@example.org", password, file, "Reports/2024/march.pdf");
                File.WriteAllText(file, "second");
                upload.UploadDocument("ann@example.org", password, file, "Reports/2024/march.pdf");

                var docs = new Google.Documents.DocumentsRequest(new Google.GData.Client.RequestSettings("test", "ann@example.org", "secret"));
                Assert.Equal(new[] { "Reports", "2024" }, docs.GetFolders().Entries.Select(f => f.Title));
                Assert.Equal("march.pdf", Assert.Single(docs.GetDocuments().Entries).Title);
                Assert.Equal("second", File.ReadAllText(Path.Combine(storage.Folder, "Reports", "2024", "march.pdf")));
                Assert.Throws<Google.GData.Client.AuthenticationException>(() => upload.UploadDocument("ann@example.org", "wrong", file, "x.pdf"));
            }
        }
    }
}
