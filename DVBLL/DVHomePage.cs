using System.Linq;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>Each user's home pages (the portal's start pages), kept by the Driver service (070's client).</summary>
    public class DVHomePage
    {
        // as the signed-in portal user of the request, on his connection (the session's DVUser, as
        // DVWEB's DWState keeps it); without a request (the site's own background work) as the
        // site's process account, on a connection of its own (the service answers no call made without one)
        static ZalviroHomePagesManagement Open()
        {
            var m = new ZalviroHomePagesManagement();
            DVUser user = DVUser.SignedIn;
            if (user != null) m.InitConnection(user.DVUserName, user.LeoCnxID);
            else m.InitConnection(System.Environment.UserName, System.Guid.NewGuid().ToString("N"));
            return m;
        }

        public IZalviRoHomePage[] GetUserHomePages(string company, string user)
        {
            using (var m = Open()) return m.GetUserHomePages(company, user);
        }

        public bool UserHomePageExists(string company, string user, string title)
        {
            return GetUserHomePages(company, user).Any(page => page.Title == title);
        }

        public void AddHomePage(string company, string user, string title, string url, int? position, string target, bool display, string thumbnail)
        {
            using (var m = Open()) m.AddHomePage(company, user, title, url, position, target, display, thumbnail);
        }

        public void DeleteHomePage(string company, string user, string title)
        {
            using (var m = Open()) m.RemoveHomePage(company, user, title);
        }

        /// <summary>Replaces the user's home pages by these (their order and display).</summary>
        public void UpdateHomePages(string company, string user, IZalviRoHomePage[] pages)
        {
            using (var m = Open()) m.UpdateHomePages(company, user, pages);
        }
    }
}
