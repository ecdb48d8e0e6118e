using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Microsoft.Graph;
using Newtonsoft.Json.Linq;
using Stubs.CloudStorageService;
using Xunit;
using ZalviRo.MS.OneDrive;
using ZalviRo.OAuth2.Client;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;

namespace Backend.Tests
{
    [Collection("cloud endpoints")] // the clients' endpoints are static settings: one test at a time
    public class OneDriveTests
    {
        [Fact]
        public void OneDrive_lists_uploads_and_deletes()
        {
            using (var storage = new CloudStorageService(Path.Combine(Path.GetTempPath(), "onedrive-" + Guid.NewGuid().ToString("N"))))
            {
                var client = SignedIn(storage);
                var file = Path.Combine(storage.Folder, "..", Guid.NewGuid().ToString("N") + ".csv");
                File.WriteAllBytes(file, Enumerable.Range(0, 700000).Select(i => (byte)i).ToArray());

                Assert.Equal("ann@example.org", client.Me());
                var item = client.Upload(file, "root", "march.csv");
                var listed = Assert.Single(client.List("root"));

                Assert.Equal("march.csv", listed.Name);
                Assert.Equal(700000L, listed.Size);
                Assert.Equal(item.Id, client.GetId("/march.csv"));
                Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(storage.Folder, "march.csv")));
                client.Delete(item.Id);
                Assert.Empty(client.List("root"));
            }
        }

        [Fact]
        public void A_failed_call_says_each_level_of_its_cause()
        {
            using (var storage = new CloudStorageService(Path.Combine(Path.GetTempPath(), "onedrive-" + Guid.NewGuid().ToString("N"))))
            {
                var client = SignedIn(storage);
                GraphServiceClient.ApiUrl = "http://127.0.0.1:1/v1.0"; // the service is down
                var message = Assert.ThrowsAny<Exception>(() => client.Me()).Message;

                Assert.Contains("; System.Net.Http.HttpRequestException: ", message);
                Assert.Contains("; System.Net.Sockets.SocketException: ", message);
            }
        }

        static OneDriveClient SignedIn(CloudStorageService storage)
        {
            storage.SignIn.AddUser("ann@example.org", "secret");
            GraphServiceClient.ApiUrl = storage.GraphApiUrl;
            AzureTokenManager.AzureTokenEndpoint = storage.AzureEndpoint("token");
            // the setup's OAuth2 configuration, then the token file the interactive sign-in leaves
            var tokens = new ZalviRo.MS.OneDrive.Configuration.Settings().GetProperty("zalviro.ms.onedrive.tokens.folder");
            Directory.CreateDirectory(tokens);
            new AuthorizeNativeAppConfig { OAuth2ProviderType = OAuth2ProviderType.Azure, TenantId = "tenant", ClientId = "onedrive-client", TokenDataKeyInTokenDataMap = "onedrive", Scopes = "Files.ReadWrite" }
                .SaveConfig(Path.Combine(Path.GetDirectoryName(tokens), "OAuth2Config.dat"));
            storage.SignIn.Token(new NameValueCollection { { "grant_type", "password" }, { "username", "ann@example.org" }, { "password", "secret" } }, out var json);
            var client = new OneDriveClient();
            client.SetCredentials("ann@example.org", "token file password");
            new TokenHlp(client.PasswordHelper).SaveTokenData(client.PasswordHelper, new TokenData(OAuth2ProviderType.Azure)
            {
                TenantId = "tenant", ClientId = "onedrive-client", Scopes = "Files.ReadWrite", ExpirationTime = DateTime.UtcNow.AddHours(1),
                AccessToken = (string)JObject.Parse(json)["access_token"], RefreshToken = (string)JObject.Parse(json)["refresh_token"],
            });
            return client;
        }
    }
}
