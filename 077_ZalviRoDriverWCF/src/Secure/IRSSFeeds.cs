/*
 * Declares a WCF service contract for a company's RSS feed items and each user's hidden and
 * browsed marks on them. Items are added per company, but most later operations address an item by
 * its int ID alone. The per-user marks come in two parallel families, RssFeed and RssNew, each
 * with hide, restore and browse.
 */
using System;
using System.ServiceModel;

namespace ZalviRo.Driver.WCF.Secure
{
    [ServiceContract]
    public interface IRSSFeeds
    {
        [OperationContract]
        CnDRSSFeed_wcf[] GetRSSFeeds(string company);

        [OperationContract]
        void RestoreDBRSSFeed(int rssFeed, DateTime pubDate, string link, string title, string description, string imageUrl, string category, string company, string groups);

        /// <summary>
        /// topN is int? and may be sent as null.
        /// </summary>
        [OperationContract]
        CnDRSSFeed_wcf[] GetUserRSSFeeds(string company, string userID, string[] groups, int? topN);

        [OperationContract]        
        int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups);        

        [OperationContract]
        void DeleteRSSFeed(int rssID);

        [OperationContract]
        void UpdateRSSFeed(int rssId, DateTime pubdate, string title, string description, string link, string imageurl, string category, string groups);

        [OperationContract]
        void HideRssFeed(int rssID, string user);

        [OperationContract]
        void RestoreRssFeed(int rssID, string user);

        [OperationContract]
        void BrowseRssFeed(int rssID, string user);

        [OperationContract]
        void HideRssNew(int rssID, string user);

        [OperationContract]
        void RestoreRssNew(int rssID, string user);

        [OperationContract]
        void BrowseRssNew(int rssID, string user);

        [OperationContract]
        void PurgeRssFeeds(DateTime before);

        [OperationContract]
        bool IsRssNewHidden(int rssID, string user);

        [OperationContract]
        bool IsRssNewBrowsed(int rssID, string user);

        /// <summary>
        /// Takes the IDs as strings, while every other operation here passes an item ID as int, so
        /// callers turn each ID into text, for example 42 into "42".
        /// </summary>
        [OperationContract]
        void PurgeRssNewStatus(string[] rssIDs);
    }
}
