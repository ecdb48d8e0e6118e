/*
 * Keeps an in-memory copy of product news and support contact details fetched from a SOAP news
 * service, and refreshes it in a background loop every six hours. StartUpdateThread launches
 * UpdateAsync, which fetches the feed, refills the admin and user tables and the support info on a
 * pool thread, and then passes the IDs of the cached rows to the RSS purge. Readers get copies
 * taken under a lock on the same object the refresh locks, so they never see a half-filled table.
 * StopUpdateThread cancels the token and blocks until the loop ends.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DVBLL;
using DVWEB.DorveTia;

namespace DVWEB
{
    public class DWNewsFeedCache
    {
        /// <summary>
        /// Both tables share the schema from DWRSSItems.CreateDataTable. Each table object is also
        /// its own lock, so replacing it after construction would leave readers and the refresh
        /// locking different objects.
        /// </summary>
        private DataTable _adminNews;
        private DataTable _userNews;
        private SupportInfo _supportInfo;

        private Task _updateTask;
        private CancellationTokenSource _cancelSource;

        public DWNewsFeedCache()
        {
            _adminNews = DWRSSItems.CreateDataTable();
            _userNews = DWRSSItems.CreateDataTable();                                                                              

            _supportInfo = new SupportInfo();
        }

        /// <summary>
        /// The copy is made inside the lock, so the caller can read or change it while a refresh
        /// clears and refills the shared table.
        /// </summary>
        public DataTable GetProductNews(bool isAdmin)
        {
            if (isAdmin)
            {
                lock (_adminNews)
                {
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

        /// <summary>
        /// Each table is cleared under its own lock, and the support info is left unchanged. The
        /// next refresh cycle refills the tables.
        /// </summary>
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

        /// <summary>
        /// Does nothing when a loop is already running, because _cancelSource is only non-null
        /// between a start and a stop.
        /// </summary>
        public void StartUpdateThread()
        {
            if (_cancelSource == null)
            {
                _cancelSource = new CancellationTokenSource();
                _updateTask = UpdateAsync(_cancelSource.Token);
            }
        }

        /// <summary>
        /// Cancellation is only seen between cycles and during the six-hour wait, so Wait can block
        /// until an in-flight fetch, table update and purge have finished. _cancelSource is reset
        /// first so that a later StartUpdateThread creates a new loop.
        /// </summary>
        public void StopUpdateThread()
        {
            if (_cancelSource != null)
            {
                _cancelSource.Cancel();
                _cancelSource = null;

                _updateTask.Wait();
            }
        }

        /// <summary>
        /// Each cycle runs fetch, table update, purge and wait, in that order. A failed fetch
        /// (null) skips the update, but the purge still runs over the rows already cached.
        /// </summary>
        private async Task UpdateAsync(CancellationToken cancelToken)
        {            
            while (cancelToken.IsCancellationRequested == false)
            {
                ZalviRoFeed feed = await GetNewsFeedAsync();
                if (feed != null)
                {
                    // The synchronous, lock-taking refill runs on a thread-pool thread.
                    await Task.Run(() => UpdateDataTables(feed));
                }
                
                await PurgeRSSNewStatusAsync();

                // Wait 6 hours for the next refresh and that until canceled
                try
                {
                    // Cancelling the token makes the delay throw. The empty catch swallows that
                    // exception, and the while condition then ends the loop.
                    await Task.Delay(TimeSpan.FromHours(6), cancelToken);
                }
                catch { }
            }
        }

        /// <summary>
        /// Any exception, whether from building the client or from the call itself, becomes null,
        /// which UpdateAsync treats as no new data. The request carries the license code, the
        /// product type and file version, and the current thread's culture LCID.
        /// </summary>
        private async Task<ZalviRoFeed> GetNewsFeedAsync()
        {
            try
            {
                using (var client = new NewsFeedSoapClient())
                {
                    System.Diagnostics.FileVersionInfo ver = DVMiscTools.GetVersionInfo();
                    ProductType type = DVMiscTools.IsQUAVEVIOProduct() ? ProductType.QUAVEVIO : ProductType.RENRINO;
                    var product = new ProductInfo
                    {
                        Type = type,
                        Version = new VersionInfo { Major = ver.FileMajorPart, Minor = ver.FileMinorPart, Build = ver.FileBuildPart }
                    };

                    var response = await client.GetProductNewsAsync(DVLicense.GetCodeLicense(), product, Thread.CurrentThread.CurrentCulture.LCID);
                    return response.Body.GetProductNewsResult;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Each table is emptied and refilled within one lock, so a reader sees either all the old
        /// rows or all the new ones. Values are passed by position and must follow the column order
        /// of DWRSSItems.CreateDataTable; the last three are null, false and false for every row.
        /// </summary>
        private void UpdateDataTables(ZalviRoFeed feed)
        {           
            lock (_adminNews)
            {
                _adminNews.Clear();

                foreach (ZalviRoNews news in feed.AdminNews)
                {
                    _adminNews.Rows.Add(
                        news.Id,
                        news.PubDate,
                        news.Link,
                        news.Title,
                        news.Description,
                        news.ImageUrl,
                        news.Category,
                        null,
						false,
						false);
                }
            }

            lock (_userNews)
            {
                _userNews.Clear();

                foreach (ZalviRoNews news in feed.UserNews)
                {
                    _userNews.Rows.Add(
                        news.Id,
                        news.PubDate,
                        news.Link,
                        news.Title,
                        news.Description,
                        news.ImageUrl,
                        news.Category,
                        null,
						false,
						false);
                }
            }
			
			// Builds a multi-line text from the partner fields: the first line, then the second
			// line only when it is non-empty, then postal code and city on one line, and the
			// country last.
			StringBuilder adress = new StringBuilder();
            adress.Append(feed.Partner.Address1);
            adress.Append("\n");
            if (string.IsNullOrEmpty(feed.Partner.Address2) == false)
            { 
                adress.Append(feed.Partner.Address2);
                adress.Append("\n");
            }
            adress.Append(feed.Partner.PostalCode);
            adress.Append(" ");
            adress.Append(feed.Partner.City);
            adress.Append("\n");
            adress.Append(feed.Partner.Country);

            // All six support fields are set under one lock, so GetSupportInfo's copy never mixes
            // old and new values.
            lock (_supportInfo)
            {
                _supportInfo.Company = feed.Partner.CompanyName;
                _supportInfo.Address = adress.ToString();
                _supportInfo.WebSite = feed.Partner.SiteURL;
                _supportInfo.Contact = feed.Partner.Contact;
                _supportInfo.Phone = feed.Partner.Phone;
                _supportInfo.Mail = feed.Partner.Email;
            }
        }

        /// <summary>
        /// Collects the RssID of every cached admin and user row, duplicates included, and hands
        /// them to DVRSSFeed.PurgeRssNewStatus. After Clear or an empty feed, the array is empty.
        /// Any exception is swallowed so the loop keeps running.
        /// </summary>
        private async Task PurgeRSSNewStatusAsync()
        {
            try
            {
                List<string> actives = new List<string>();

                lock (_adminNews)
                {
                    for (int i = 0; i < _adminNews.Rows.Count; i++)
                    {
                        actives.Add(_adminNews.Rows[i]["RssID"].ToString());
                    }
                }

                lock (_userNews)
                {
                    for (int i = 0; i < _userNews.Rows.Count; i++)
                    {
                        actives.Add(_userNews.Rows[i]["RssID"].ToString());
                    }
                }


                DVRSSFeed rssFeed = new DVRSSFeed();
                rssFeed.PurgeRssNewStatus(actives.ToArray());
            }
            catch { }
        }
    }
}
