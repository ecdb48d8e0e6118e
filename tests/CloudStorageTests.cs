using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Stubs.CloudStorageService;
using Xunit;

namespace Backend.Tests
{
    [Collection("cloud endpoints")] // the clients' endpoints are static settings: one test at a time
    public class CloudStorageTests : IDisposable
    {
        private readonly CloudStorageService _service = new CloudStorageService(Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N")));
        private readonly string _work = Path.Combine(Path.GetTempPath(), "storage-work-" + Guid.NewGuid().ToString("N"));

        public CloudStorageTests()
        {
            _service.SignIn.AddUser("ann@example.org", "secret");
            Directory.CreateDirectory(_work);
        }

        public void Dispose() => _service.Dispose();

        private string AccessToken()
        {
            _service.SignIn.Token(new NameValueCollection { { "grant_type", "password" }, { "username", "ann@example.org" }, { "password", "secret" } }, out var json);
            return (string)JObject.Parse(json)["access_token"];
        }

        [Fact]
        public void Dropbox_lists_uploads_and_deletes()
        {
            global::Dropbox.Api.DropboxClient.ApiUrl = global::Dropbox.Api.DropboxClient.ContentUrl = _service.DropboxApiUrl;
            var client = new ZalviRo.Dropbox.DropboxClient("app-key", "app-secret");
            client.SetCredentials("ann@example.org", "token password");
            new ZalviRo.Dropbox.Infrastructure.AccessTokenFileProvider(client.PasswordHelper, client.ClientId).SetAccessToken(AccessToken());
            var file = Path.Combine(_work, "report.csv");
            File.WriteAllBytes(file, Enumerable.Range(0, 300000).Select(i => (byte)i).ToArray());

            Assert.Equal("ann@example.org", client.Me());
            var folder = client.CreateFolder(string.Empty, "Reports");
            var item = client.Upload(file, folder.Id, "march.csv");
            var listed = Assert.Single(client.List(folder.Id));

            Assert.Equal("/reports/march.csv", item.Id);
            Assert.Equal(300000ul, listed.Size);
            Assert.Equal(File.ReadAllBytes(file), File.ReadAllBytes(Path.Combine(_service.Folder, "Reports", "march.csv")));
            client.Delete(item.Id);
            Assert.Empty(client.List(folder.Id));
        }
    }
}
