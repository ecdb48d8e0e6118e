using System;
using System.IO;
using Google.Apis.Bigquery.v2;
using Xunit;
using ZalviRo.Core.Strings;
using ZalviRo.Google.BigQuery.DVWeb;

namespace Backend.Tests
{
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
    }
}
