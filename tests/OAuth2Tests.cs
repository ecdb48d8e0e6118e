using System;
using System.IO;
using Stubs.CloudStorageService;
using Xunit;
using ZalviRo.OAuth2.Client;
using ZalviRo.OAuth2.Client.Common;
using ZalviRo.OAuth2.Client.TokensManager;

namespace Backend.Tests
{
    [Collection("cloud endpoints")] // the clients' endpoints are static settings: one test at a time
    public class OAuth2Tests : IDisposable
    {
        private readonly CloudStorageService _service = new CloudStorageService(Path.Combine(Path.GetTempPath(), "oauth2-" + Guid.NewGuid().ToString("N")));

        public OAuth2Tests()
        {
            _service.SignIn.AddUser("ann@example.org", "secret");
            AzureTokenManager.AzureDeviceAuthorizeEndpoint = _service.AzureEndpoint("devicecode");
            AzureTokenManager.AzureTokenEndpoint = _service.AzureEndpoint("token");
        }

        public void Dispose() => _service.Dispose();

        private TokenData DeviceSignIn(AzureTokenManager manager)
        {
            var flow = manager.GetDeviceCode("tenant", null, "client", AzureTokenManager.OneDriveScopes, null).Result;
            Assert.Null(manager.GetAccessToken("tenant", AzureTokenManager.AzureTokenEndpoint, "client", null, "ann", flow, null).Result);
            Assert.True(_service.SignIn.ApproveDevice(flow.UserCode, "ann@example.org"));
            return manager.GetAccessToken("tenant", AzureTokenManager.AzureTokenEndpoint, "client", null, "ann", flow, null).Result;
        }

        [Fact]
        public void Device_sign_in_gets_a_token_for_the_user()
        {
            var token = DeviceSignIn(new AzureTokenManager());

            Assert.Equal("ann@example.org", token.GetUserFromToken());
            Assert.False(token.IsExpired());
            Assert.NotNull(token.RefreshToken);
        }

        [Fact]
        public void An_expired_known_token_is_refreshed_through_the_token_manager()
        {
            var old = DeviceSignIn(new AzureTokenManager());
            old.ExpirationTime = DateTime.UtcNow.AddMinutes(-5);
            var config = new AuthorizeNativeAppConfig
            {
                OAuth2ProviderType = OAuth2ProviderType.Azure, TenantId = "tenant", ClientId = "client",
                Scopes = AzureTokenManager.OneDriveScopes, KnownTokenData = old, TokenDataKeyInTokenDataMap = Guid.NewGuid().ToString(),
            };

            var refreshed = new AuthorizeNativeApp().AuthorizeOrRefreshTokenIfNeededNativeApp(config);

            Assert.NotEqual(old.AccessToken, refreshed.AccessToken);
            Assert.NotEqual(old.RefreshToken, refreshed.RefreshToken);
            Assert.False(refreshed.IsExpired());
            Assert.Equal("ann@example.org", refreshed.GetUserFromToken());
        }

        [Fact]
        public void A_token_map_read_back_from_its_json_keeps_its_tokens()
        {
            var map = new TokenDataMap();
            map.SetTokenData("ann", new TokenData(OAuth2ProviderType.Azure) { AccessToken = "at1", RefreshToken = "rt1" });

            var read = TokenDataMap.FromJson(map.ToJson());

            Assert.Equal("at1", read.GetTokenData("ann").AccessToken);
            Assert.Equal("rt1", read.GetTokenData("ann").RefreshToken);
        }

        [Fact]
        public void An_expiry_with_an_offset_or_of_unspecified_kind_is_judged_in_utc_and_kept_by_a_copy()
        {
            var token = new TokenData { ExpirationTimeOffset = DateTimeOffset.UtcNow.AddMinutes(30).ToOffset(TimeSpan.FromHours(-5)) };
            var plain = new TokenData { ExpirationTime = DateTime.SpecifyKind(DateTime.UtcNow.AddMinutes(30), DateTimeKind.Unspecified) };

            foreach (var t in new[] { token, plain, TokenData.FromITokenData(token), (TokenData)plain.Clone() })
            {
                Assert.False(t.IsExpired());
                Assert.InRange(t.TimeLeftBeforeExpiration.TotalMinutes, 29, 30);
            }
        }

        [Fact]
        public void A_refused_refresh_token_throws()
        {
            var manager = new AzureTokenManager();
            var token = new TokenData(OAuth2ProviderType.Azure) { TenantId = "tenant", ClientId = "client", RefreshToken = "not-issued", TokenManager = manager };

            var ex = Assert.Throws<CnDOAuth2ClientException>(() => token.Refresh(token));
            Assert.Contains("invalid_grant", ex.Message);
        }
    }
}
