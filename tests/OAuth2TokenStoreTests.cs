using System;
using System.Linq;
using Xunit;

namespace Backend.Tests
{
    using ZalviRo.Core.Security.Principal;
    using ZalviRo.Core.Strings;
    using ZalviRo.OAuth2.Bll;
    using ZalviRo.OAuth2.Common;
    using ZalviRo.OAuth2.Dal;

    /// <summary>
    /// 062's token store over CnDOAuth2Entities (072) on its SQLite database (tests' CnDOAuth2.tests.db).
    /// </summary>
    [Collection("Entity Framework")] // two EF6 code-first models built at once (DbModelBuilder) were seen to abort Mono (class.c): one at a time
    public class OAuth2TokenStoreTests
    {
        [Fact]
        public void StoredAccessTokenIsFoundByItsValueOnly()
        {
            using (var context = CnDOAuth2Entities.GetContext())
            {
                if (!context.Clients.Any(data => data.Client1 == "portal"))
                {
                    context.Clients.Add(new Client { Client1 = "portal", Secret = "s" });
                    context.SaveChanges();
                }
            }
            var bll = new CnDOAuth2Bll();
            var granted = bll.AuthorizeAfterLogin(new OAuth2AuthorizationRequestData { ClientId = "portal", UserId = "ann", Scope = "read" });
            bll.StoreAuthorizedUserData(granted);

            var found = new CnDOAuth2Bll().FindAuthorizedUserData(granted.AccessToken);
            Assert.Equal("ann", found.UserId);
            Assert.Equal("portal", found.ClientId);
            Assert.Null(bll.FindAuthorizedUserData("not-a-token".ToSecureString(), false));
        }

        [Fact]
        public void PasswordStoredWithTheTokensIsNotKeptInClear()
        {
            using (var context = CnDOAuth2Entities.GetContext())
            {
                if (!context.Clients.Any(data => data.Client1 == "portal"))
                {
                    context.Clients.Add(new Client { Client1 = "portal", Secret = "s" });
                    context.SaveChanges();
                }
            }
            string user = "bob" + Guid.NewGuid().ToString("N");
            var bll = new CnDOAuth2Bll();
            var granted = bll.AuthorizeAfterLogin(new OAuth2AuthorizationRequestData { ClientId = "portal", UserId = user, Scope = "read" });
            granted.Password = "secret".ToSecureString();
            bll.StoreAuthorizedUserData(granted);
            bll.StoreRefreshToken(granted);

            using (var context = CnDOAuth2Entities.GetContext())
            {
                foreach (string stored in new[] { context.AccessTokens.Single(data => data.UserId == user).Password, context.RefreshTokens.Single(data => data.UserId == user).Password })
                {
                    Assert.NotEqual("secret", stored);
                    Assert.Equal("secret", new EncryptDecryptPassword().Decrypt(stored).ToNonSecureString());
                }
            }
        }
    }
}
