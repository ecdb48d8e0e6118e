/*
 * Script-callable web methods that work on the user held in the session. They save the current
 * page as a favorite, hide or restore an RSS feed for that user, and record in a cookie whether
 * the RSS feed list is shown minimized.
 */
using System;
using System.ComponentModel;
using System.Web.Script.Services;
using System.Web.Services;
using DVBLL;

namespace DVWEB
{
  [WebService(Namespace = "http://tempuri.org/")]
  [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
  [ToolboxItem(false)]
  [ScriptService]
  public class ControlMethodsService : System.Web.Services.WebService
  {
    [WebMethod(EnableSession = true)]
    public void MarkPageAsFavorite(string title, string url)
    {
      // The checks run in order: empty title, then empty URL, then a duplicate title for the
      // current user. Any failure throws before anything is inserted, so nothing is inserted on
      // failure.
      if (string.IsNullOrEmpty(title))
        throw new Exception(Resources.Parameters.FAVORITES_ErrorTitleEmpty);
      if (string.IsNullOrEmpty(url))
        throw new Exception(Resources.Parameters.FAVORITES_ErrorURLEmpty);
      if (DWHomePageItems.IsDuplicate(DWState.DVUser, title))
        throw new Exception(Resources.Parameters.FAVORITES_ErrorDuplicate);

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
