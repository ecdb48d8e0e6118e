using System;
using System.Linq;
using System.ServiceModel;
using DVWEB.DorveTia;
using Xunit;

namespace Backend.Tests
{
    [Collection("SoapService")]
    public class NewsFeedTests
    {
        private readonly SoapServiceFixture service;

        public NewsFeedTests(SoapServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void TheNewsFeedClientReadsTheNewsOfItsLanguageAndTheSupportPartner()
        {
            var binding = new BasicHttpBinding { SendTimeout = TimeSpan.FromSeconds(20), ReceiveTimeout = TimeSpan.FromSeconds(20) };
            var address = new EndpointAddress("http://127.0.0.1:" + service.Port + "/NewsFeed.asmx");
            using (var client = new NewsFeedSoapClient(binding, address))
            {
                var product = new ProductInfo { Type = ProductType.RENRINO, Version = new VersionInfo { Major = 7, Minor = 1 } };
                ZalviRoFeed french = client.GetProductNewsAsync("code", product, 1036).Result.Body.GetProductNewsResult;
                ZalviRoFeed english = client.GetProductNews("code", product, 1033);

                Assert.Equal(new[] { "-2", "-1" }, french.UserNews.Select(n => n.Id));
                Assert.Equal(new[] { "-1" }, english.UserNews.Select(n => n.Id));
                Assert.Equal(new[] { "-4", "-3" }, english.AdminNews.Select(n => n.Id));
                Assert.Equal(new DateTime(2026, 11, 20), english.AdminNews[0].PubDate);
                Assert.Equal("Local Support", english.Partner.CompanyName);
            }
        }
    }
}
