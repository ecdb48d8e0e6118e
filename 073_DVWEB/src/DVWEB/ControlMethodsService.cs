/*
 * Exposes script-callable, session-enabled web methods that act for the user held in DWState:
 * saving the current page as a home-page favorite, hiding or restoring an RSS feed, and recording
 * whether RSS feeds are shown minimized. Favorites are validated in a fixed order (title, URL,
 * duplicate title), and each failure throws with a localized message before anything is inserted.
 */
using ZalviRo.Web.UI.Controls;
using DVBLL;
using System;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.Script.Services;
using System.Web.Services;
using System.Web.UI;

namespace DVWEB
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class ControlMethodsService : System.Web.Services.WebService
    {
        [WebMethod(EnableSession = true)]
        public void MarkPageAsFavorite(string title, string url)
        {
            if (string.IsNullOrEmpty(title))
            {
                throw new Exception(Resources.Parameters.FAVORITES_ErrorTitleEmpty);
            }

            if (string.IsNullOrEmpty(url))
            {
                throw new Exception(Resources.Parameters.FAVORITES_ErrorURLEmpty);
            }

            // Duplicates are judged on the title alone, so the same URL can be saved twice under
            // different titles.
            if (DWHomePageItems.IsDuplicate(DWState.DVUser, title))
            {
                throw new Exception(Resources.Parameters.FAVORITES_ErrorDuplicate);
            }

            DWHomePageItems.InsertHomePageItem(title, url);
        }

        [WebMethod(EnableSession = true)]
        public void RSSFeedHide(int rssId)
        {
            DWRSSItems.HideRSSFeed(rssId, DWState.DVUser.User);
        }

        [WebMethod(EnableSession = true)]
        public void RSSFeedRestore(int rssId)
        {
            DWRSSItems.RestoreRSSFeed(rssId, DWState.DVUser.User);
        }

        [WebMethod(EnableSession = true)]
        public void MinimizeRSSFeeds(bool bMinimize)
        {
            DWCookie.RSSFeedsMinimized = bMinimize;
        }
    }
}
