/*
 * Keeps an in-memory cache of product news, split into an admin table and a user table, plus
 * partner support details, all refreshed by a background loop. StartUpdateThread launches
 * UpdateAsync, which fetches the feed from a SOAP service every six hours, rebuilds both tables
 * and the support info under locks, and then purges stored RSS status for items no longer cached.
 * Readers get copies taken under the same locks that guard the rebuild. StopUpdateThread cancels
 * the pending delay and blocks until the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

using DVBLL;
using DVWEB;
using DVWEB.DorveTia;

namespace DVWEB
{
  public class DWNewsFeedCache
  {
    /// <summary>
    /// Serves as its own lock object, which works because it is not reassigned after construction.
    /// </summary>
    DataTable _adminNews;
    DataTable _userNews;
    SupportInfo _supportInfo;
    Task _updateTask;
    CancellationTokenSource _cancelSource;

    public DWNewsFeedCache()
    {
      // Both tables share one schema; UpdateDataTables adds ten values per row in that column
      // order, and PurgeRSSNewStatusAsync reads its RssID column.
      _adminNews = DWRSSItems.CreateDataTable();
      _userNews = DWRSSItems.CreateDataTable();
      _supportInfo = new SupportInfo();
    }

    public DataTable GetProductNews(bool isAdmin)
    {
      if (isAdmin)
      {
        lock (_adminNews)
        {
          // The copy is taken inside the lock so a concurrent UpdateDataTables cannot clear or
          // refill the table while it is being copied.
          return _adminNews.Copy();
        }
      }
      else
      {
        lock (_userNews)
        {
          return _userNews.Copy();
        }
      }
    }

    public SupportInfo GetSupportInfo()
    {
      lock (_supportInfo)
      {
        return _supportInfo.Copy();
      }
    }

    public void Clear()
    {
      lock (_adminNews)
      {
        _adminNews.Clear();
      }
      lock (_userNews)
      {
        _userNews.Clear();
      }
    }

    public void StartUpdateThread()
    {
      // A null source means no loop is running, so a second call while the loop runs does nothing.
      if (_cancelSource == null)
      {
        _cancelSource = new CancellationTokenSource();
        _updateTask = UpdateAsync(_cancelSource.Token);
      }
    }

    public void StopUpdateThread()
    {
      if (_cancelSource != null)
      {
        _cancelSource.Cancel();
        // Clearing the source before waiting lets StartUpdateThread start a fresh loop later.
        _cancelSource = null;
        _updateTask.Wait();
      }
    }

    async Task UpdateAsync(CancellationToken cancelToken)
    {
      // Cancellation is checked only here, so a fetch or purge already in progress finishes before
      // the loop exits.
      while (!cancelToken.IsCancellationRequested)
      {
        ZalviRoFeed feed = await GetNewsFeedAsync();
        if (feed != null)
        {
          // The rebuild runs on the thread pool, and a null feed from a failed fetch leaves the
          // previous cache in place.
          await Task.Run(() => UpdateDataTables(feed));
        }

        // Runs even after a failed fetch, against whatever rows the tables currently hold.
        await PurgeRSSNewStatusAsync();

        try
        {
          // Cancel makes Delay throw; the empty catch swallows that, and the while condition then
          // ends the loop.
          await Task.Delay(TimeSpan.FromHours(6), cancelToken);
        }
        catch
        {
        }
      }
    }

    /// <summary>
    /// Any exception during the call yields null, which UpdateAsync treats as keeping the current
    /// cache.
    /// </summary>
    async Task<ZalviRoFeed> GetNewsFeedAsync()
    {
      try
      {
        using (var client = new NewsFeedSoapClient())
        {
          var version = DVMiscTools.GetVersionInfo();
          var product = new ProductInfo()
          {
            Type = DVMiscTools.IsQUAVEVIOProduct() ? ProductType.QUAVEVIO : ProductType.BIVLS,
            Version = new VersionInfo() { Major = version.FileMajorPart, Minor = version.FileMinorPart, Build = version.FileBuildPart }
          };

          // Sends the license code, the product type and file version, and the current thread's
          // culture LCID.
          var response = await client.GetProductNewsAsync(DVLicense.GetCodeLicense(), product, Thread.CurrentThread.CurrentCulture.LCID);

          return response.Body.GetProductNewsResult;
        }
      }
      catch
      {
        return null;
      }
    }

    void UpdateDataTables(ZalviRoFeed feed)
    {
      lock (_adminNews)
      {
        _adminNews.Clear();
        foreach (var news in feed.AdminNews)
        {
          // The last three columns are filled with null, false and false.
          _adminNews.Rows.Add(news.Id, news.PubDate, news.Link, news.Title, news.Description, news.ImageUrl, news.Category, null, false, false);
        }
      }

      lock (_userNews)
      {
        _userNews.Clear();
        foreach (var news in feed.UserNews)
        {
          _userNews.Rows.Add(news.Id, news.PubDate, news.Link, news.Title, news.Description, news.ImageUrl, news.Category, null, false, false);
        }
      }

      // Example: Address1 "1 Main St", empty Address2, PostalCode "12345", City "Town" and Country
      // "X" give "1 Main St\n12345 Town\nX"; the Address2 line is omitted when it is empty.
      var address = new StringBuilder();
      address.Append(feed.Partner.Address1);
      address.Append("\n");
      if (!String.IsNullOrEmpty(feed.Partner.Address2))
      {
        address.Append(feed.Partner.Address2);
        address.Append("\n");
      }
      address.Append(feed.Partner.PostalCode);
      address.Append(" ");
      address.Append(feed.Partner.City);
      address.Append("\n");
      address.Append(feed.Partner.Country);

      // All six fields are set under the lock that GetSupportInfo copies under, so a reader sees
      // either the old set or the new set.
      lock (_supportInfo)
      {
        _supportInfo.Company = feed.Partner.CompanyName;
        _supportInfo.Address = address.ToString();
        _supportInfo.WebSite = feed.Partner.SiteURL;
        _supportInfo.Contact = feed.Partner.Contact;
        _supportInfo.Phone = feed.Partner.Phone;
        _supportInfo.Mail = feed.Partner.Email;
      }
    }

    /// <summary>
    /// Collects the RssID of every cached admin and user row and passes them to PurgeRssNewStatus;
    /// any error is ignored.
    /// </summary>
    async Task PurgeRSSNewStatusAsync()
    {
      try
      {
        //
        // get RSS described in current cache

        var listRss = new List<string>();

        lock (_adminNews)
        {
          for (int i = 0; i < _adminNews.Rows.Count; i++)
          {
            listRss.Add(_adminNews.Rows[i]["RssID"].ToString());
          }
        }

        lock (_userNews)
        {
          for (int i = 0; i < _userNews.Rows.Count; i++)
          {
            listRss.Add(_userNews.Rows[i]["RssID"].ToString());
          }
        }

        //
        // purge RSS feeds no longer in cache
        
        var bll = new DVRSSFeed();
        bll.PurgeRssNewStatus(listRss.ToArray());
      }
      catch
      {
      }
    }
  }
}
