using Xunit;
using DVBLL;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's sign-in (DVBLL.DVUser) through 070's client and the Driver service (130).
    /// </summary>
    [Collection("Driver service")]
    public class PortalSignInTests
    {
        [Fact]
        public void DVUserSignsInWithTheRightPasswordAndIsRefusedAWrongOne()
        {
            DriverServiceCollection.WithinSeconds(60, SignInWithTheRightPasswordAndAWrongOne);
        }

        private static void SignInWithTheRightPasswordAndAWrongOne()
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "p1");
                users.InitConnection("admin", "p1");
                companies.AddNewCompany("Portal", true);
                users.AddNewUser("Portal", "webuser", "Web", "s3cret", true, false, false);
            }

            var signedIn = new DVUser(20, "webuser", "127.0.0.1", "s3cret", "session1", "p2", DVSecurity.AuthMode.ZALVIRO, "Portal");
            Assert.Equal("webuser", signedIn.User);
            Assert.False(signedIn.IsAdministrator);

            Assert.Null(new DVUser(20, "webuser", "127.0.0.1", "guess", "session2", "p3", DVSecurity.AuthMode.ZALVIRO, "Portal").User);
        }
    }
}
