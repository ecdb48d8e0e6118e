using Stubs.SubscriptionSite;
using Xunit;
using ZalviRo.Wordpress.Client.OAuth2Client;
using ZalviRo.Wordpress.Client.OAuth2Client.Apis.Subscription.Info;
using ZalviRo.Wordpress.Client.OAuth2Client.Tokens;

namespace Backend.Tests
{
    public class SubscriptionTests
    {
        [Fact]
        public void Subscription_check_answers_not_subscribed()
        {
            using (var site = new SubscriptionSite())
            {
                var client = new OAuthClient(site.Host, "client", "secret", "http", site.Port);
                var tokens = new AccessTokenProvider("subscription.info", null, null);
                tokens.SetCurrentToken(new Token { access_token = "earlier", refresh_token = "r", expires_in = 3600, scope = "subscription.info" });
                client.AccessTokenProvider = tokens;

                var ex = Assert.Throws<OAuthException>(() => new SubscriptionInfoClient(client).GetOne(42));
                Assert.Equal(403, ex.Code);
                Assert.Equal("not_subscribed", ex.Error);
            }
        }

        [Fact]
        public void Expired_token_is_not_refreshed_by_the_site()
        {
            using (var site = new SubscriptionSite())
            {
                var client = new OAuthClient(site.Host, "client", "secret", "http", site.Port);
                var tokens = new AccessTokenProvider("subscription.info", null, null);
                tokens.SetCurrentToken(new Token { access_token = "old", refresh_token = "r", expires_in = 0, scope = "subscription.info" });
                client.AccessTokenProvider = tokens;

                var ex = Assert.Throws<OAuthException>(() => new SubscriptionInfoClient(client).GetOne(42));
                Assert.Equal(OAuthExceptionEnum.NoRefreshToken, ex.Type);
                Assert.Equal("old", tokens.GetCurrentToken().access_token);
            }
        }
    }
}
