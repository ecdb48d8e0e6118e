/*
 * Declares a COM-visible contract for RSS feed items and each user's view state on them. Items are
 * created per company with a publication date, text fields and a groups string. They are returned
 * per user with a topN count, and after creation are addressed by an integer ID alone. Hide,
 * restore and browse calls exist for both feeds and news entries. Two purge calls take either a
 * cutoff DateTime, marshaled as an OLE Automation DATE, or an array of IDs.
 */
using System;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [Guid("E592BDE1-6D6B-45E2-94CD-9D8A944F9918")]
    [ComVisible(true)]    
    public interface IRSSFeedsManagement
    {
        [ComVisible(true)]
        void CheckConnection(string dvUser);

        [ComVisible(true)]
        void InitConnection(string dvUser, string cnxId);

        [ComVisible(true)]
        ICnDRSSFeed[] GetRSSFeeds(string company);

        /// <summary>
        /// The order here differs from AddRSSFeed: company comes near the end and link precedes
        /// title, while AddRSSFeed starts with company and puts title first. Positional COM callers
        /// must follow each order exactly as declared.
        /// </summary>
        [ComVisible(true)]
        void RestoreDBRSSFeed(int rssFeed, DateTime pubDate, string link, string title, string description, string imageUrl, string category, string company, string groups);

        [ComVisible(true)]
        ICnDRSSFeed[] GetUserRSSFeeds(string company, string userID, string[] groups, int topN);

        [ComVisible(true)]
        int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups);

        [ComVisible(true)]
        void DeleteRSSFeed(int rssID);

        [ComVisible(true)]
        void UpdateRSSFeed(int rssID, DateTime pubdate, string title, string description, string link, string imageurl, string category, string groups);

        [ComVisible(true)]
        void HideRssFeed(int rssID, string user);

        [ComVisible(true)]
        void RestoreRssFeed(int rssID, string user);
        [ComVisible(true)]
        void BrowseRssFeed(int rssID, string user);
        [ComVisible(true)]
        void HideRssNew(int rssID, string user);
        [ComVisible(true)]
        void RestoreRssNew(int rssID, string user);
        [ComVisible(true)]
        void BrowseRssNew(int rssID, string user);
        [ComVisible(true)]
        void PurgeRssFeeds(DateTime Before);
        [ComVisible(true)]
        bool IsRssNewHidden(int rssID, string user);
        [ComVisible(true)]
        bool IsRssNewBrowsed(int rssID, string user);
        /// <summary>
        /// IDs arrive here as a string array, while every other member of this interface takes a
        /// single int rssID.
        /// </summary>
        [ComVisible(true)]
        void PurgeRssNewStatus(string[] rssIDs);


    }    
}
