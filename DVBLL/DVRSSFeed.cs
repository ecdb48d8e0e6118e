using System;
using ZalviRo.Driver.Interop.Secure;

namespace DVBLL
{
    /// <summary>
    /// The portal's RSS feeds (the news an administrator publishes to groups) and each user's
    /// hidden/browsed marks, kept by the Driver service (070's client).
    /// </summary>
    public class DVRSSFeed
    {
        // as the signed-in portal user of the request, on his connection (the session's DVUser, as
        // DVWEB's DWState keeps it); without a request (the site's own background work) as the
        // site's process account, on a connection of its own (the service answers no call made without one)
        static ZalviroRSSFeedsManagement Open()
        {
            var m = new ZalviroRSSFeedsManagement();
            DVUser user = DVUser.SignedIn;
            if (user != null) m.InitConnection(user.DVUserName, user.LeoCnxID);
            else m.InitConnection(System.Environment.UserName, Guid.NewGuid().ToString("N"));
            return m;
        }

        public ICnDRSSFeed[] GetAllRSSFeeds(string company)
        {
            using (var m = Open()) return m.GetRSSFeeds(company);
        }

        /// <summary>The user's feeds (his own and his groups'), the latest topN, with his marks.</summary>
        public ICnDRSSFeed[] GetRSSFeeds(string company, string user, string[] groups, int topN)
        {
            using (var m = Open()) return m.GetUserRSSFeeds(company, user, groups, topN);
        }

        /// <summary>groups: the groups the item is published to (empty: everyone). Returns the new item's id.</summary>
        public int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups)
        {
            using (var m = Open()) return m.AddRSSFeed(company, pubDate, title, description, link, imageUrl, category, groups);
        }

        public void UpdateRSSFeed(int rssID, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups)
        {
            using (var m = Open()) m.UpdateRSSFeed(rssID, pubDate, title, description, link, imageUrl, category, groups);
        }

        public void DeleteRSSFeed(int rssID)
        {
            using (var m = Open()) m.DeleteRSSFeed(rssID);
        }

        /// <summary>Deletes the items published before the date.</summary>
        public void PurgeRSSFeeds(DateTime before)
        {
            using (var m = Open()) m.PurgeRssFeeds(before);
        }

        public void HideRssFeed(int rssID, string user)
        {
            using (var m = Open()) m.HideRssFeed(rssID, user);
        }

        public void RestoreRssFeed(int rssID, string user)
        {
            using (var m = Open()) m.RestoreRssFeed(rssID, user);
        }

        public void BrowseRssFeed(int rssID, string user)
        {
            using (var m = Open()) m.BrowseRssFeed(rssID, user);
        }

        // the marks of the product news (from the news feed, not kept as feeds)
        public void HideRssNew(int rssID, string user)
        {
            using (var m = Open()) m.HideRssNew(rssID, user);
        }

        public void RestoreRssNew(int rssID, string user)
        {
            using (var m = Open()) m.RestoreRssNew(rssID, user);
        }

        public void BrowseRssNew(int rssID, string user)
        {
            using (var m = Open()) m.BrowseRssNew(rssID, user);
        }

        public bool IsRssNewHidden(int rssID, string user)
        {
            using (var m = Open()) return m.IsRssNewHidden(rssID, user);
        }

        public bool IsRssNewBrowsed(int rssID, string user)
        {
            using (var m = Open()) return m.IsRssNewBrowsed(rssID, user);
        }

        /// <summary>Forgets the marks of the product news that are no longer in the feed.</summary>
        public void PurgeRssNewStatus(string[] activeRssIDs)
        {
            using (var m = Open()) m.PurgeRssNewStatus(activeRssIDs);
        }
    }
}
