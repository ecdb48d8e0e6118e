/*
 * Serves WCF operations for listing export formats, reading query, report and cube names from a
 * project file, mapping MIME types from the install folder, and managing per-company home page
 * entries and RSS feed items through Entity Framework contexts. Every home page and RSS operation
 * calls Init first, opens its own context inside a using block, resolves the company name with
 * GetCompanyID where needed, and writes all changes with a single SaveChanges at the end.
 * Exceptions raised inside the try blocks become a FaultException whose text comes from
 * GetInnerExceptionsMessage, with the method and class name added. Home pages carry a per-user
 * Position order that the remove and move operations shift. Per-user RSS hidden and browsed state
 * lives in separate RssFeedStatus rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZalviRo;
using ZalviRo.Secure.UserManagement;
using ZalviRo.Security.Cryptography;
using ZalviRo.OAuth2.Common;
using ZalviRo.OAuth2.Bll;
using ZalviRo.OAuth2.Dto;
using System.DirectoryServices.AccountManagement;
using ZalviRo.DataFormat;
using CsvHelper;
using System.IO;
using System.Dynamic;
using ZalviRo.RENRINO.Project;
using System.Xml;
using System.Text.RegularExpressions;
using System.Drawing.Imaging;
using ExcelDataReader;
using System.Reflection;
using ZalviRo.Configuration.Common;

namespace ZalviRo.Driver.WCF
{
    public partial class UserManagementService : IZalviRoLogManager, Secure.ILastExports, OAuth2.IOAuth2Module, IFileManager, MenuBuilder.IMenuBuilderManager, Secure.IHomePage, Secure.IRSSFeeds, Secure.ISecure, Secure.IRights, Secure.IDDIs, Secure.IMenus, Secure.IProperties, Secure.ICompanies, Secure.IGroups, Secure.IUsers, Secure.IUsersGroups
    {
        #region MenuBuilder.IMenuBuilderManager Members

        /// <summary>
        /// Builds the export format list from the XML string returned by GetAvailableOutputs. Each
        /// format element's text becomes OutFormat and its group attribute becomes OutType, and the
        /// list is returned sorted by OutFormat.
        /// </summary>
        public MenuBuilder.ZalviRoOutputFormat[] GetExportOutputFormats()
        {
            try
            {
                // This runs before GetAvailableOutputs inside the same try, so a failure to load
                // surfaces as a FaultException just like a parse error.
                loadWebMenuWrapperDllFile();

                string outputs = GetAvailableOutputs();

                XmlDocument doc = new XmlDocument();
                // LoadXml throws XmlException on malformed text, which the catch below converts
                // into a fault.
                doc.LoadXml(outputs);

                List<MenuBuilder.ZalviRoOutputFormat> Outputs = new List<MenuBuilder.ZalviRoOutputFormat>();
                MenuBuilder.ZalviRoOutputFormat export;
                // Only format elements directly under a root element named formats are read; any
                // other root gives an empty array, not an error.
                foreach (XmlNode n in doc.SelectNodes("/formats/format"))
                {
                    export = new MenuBuilder.ZalviRoOutputFormat();
                    export.OutFormat = n.InnerText;
                    // A format element without a group attribute makes the indexer return null, so
                    // reading Value throws and the whole call faults instead of skipping that
                    // entry.
                    export.OutType = n.Attributes["group"].Value;
                    Outputs.Add(export);
                }

                // The ordering uses the default string comparison, and entries with the same
                // OutFormat are all kept.
                return Outputs.OrderBy(x => x.OutFormat).ToArray();
            }
            catch (Exception ex)
            {
                // GetCurrentMethod is evaluated inside the catch, so the fault text names this
                // method and its declaring class.
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion

        #region Driver helpers

        /// <summary>
        /// Returns the query names that WFVProject reads from the given project file, sorted
        /// ascending. The path goes straight to WFVProject, so any error it raises comes back to
        /// the client as a fault.
        /// </summary>
        public string[] GetQueriesNames(string wfvFilePath)
        {
            try
            {
                return WFVProject.GetQueriesNames(wfvFilePath).OrderBy(x => x).ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Same pattern as GetQueriesNames, but it reads report names through
        /// WFVProject.GetReportsName.
        /// </summary>
        public string[] GetReportsNames(string wfvFilePath)
        {
            try
            {
                return WFVProject.GetReportsName(wfvFilePath).OrderBy(x => x).ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Same pattern as GetQueriesNames, but it reads cube names.
        /// </summary>
        public string[] GetCubesNames(string wfvFilePath)
        {
            try
            {
                return WFVProject.GetCubesNames(wfvFilePath).OrderBy(x => x).ToArray();
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Parses the mimes.typ file in the install folder into a map from type or encoding name to
        /// its extensions. For example, the line "type=text/plain exts=txt,text" becomes the key
        /// "text/plain" with the value ["txt", "text"].
        /// </summary>
        public Dictionary<string, string[]> GetAllMimeTypes()
        {
            try
            {
                Dictionary<string, string[]> result = new Dictionary<string, string[]>();
                ISettingsFolders settingsFoldersHelper = new SettingsFolders();
                string renrinoInstallFolder = settingsFoldersHelper.GetRENRINOInstallFolder();
                string mimesTypPath = Path.Combine(renrinoInstallFolder, "mimes.typ");
                // A line matches only if it starts with type= or enc=, then has a value without
                // spaces, one or more spaces, and exts= with a list that also has no spaces,
                // ending the line. Blank lines, comments, tabs and trailing spaces do not match,
                // so those lines are skipped silently.
                var regex = new Regex(@"^(?:type|enc)=([^ ]+) +(?:exts)=([^ ]+)$", RegexOptions.Compiled);
                // ReadLines streams the file lazily. A missing file throws when enumeration
                // begins, and that error becomes a fault.
                foreach (var line in File.ReadLines(mimesTypPath))
                {
                    Match match = regex.Match(line);
                    if (match.Success)
                    {
                        // Assigning through the indexer means a later line with the same name
                        // overwrites an earlier one instead of throwing. Split keeps empty items,
                        // so "a,,b" yields three elements including an empty string.
                        result[match.Groups[1].Value] = match.Groups[2].Value.Split(',');
                    }
                }
                return result;
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion

        #region HomePages

        /// <summary>
        /// Maps one HomePages row to its WCF form on the caller's open context. CompanyID is turned
        /// back into a company name with GetCompanyName, and the binary thumbnail is encoded as
        /// Base64.
        /// </summary>
        private Secure.ZalviRoHomePage_wcf GetCnDRHomePage(CnDBAIEntities context, HomePages homePageData)
        {
            Secure.ZalviRoHomePage_wcf zalviroHomePage = new Secure.ZalviRoHomePage_wcf();

            zalviroHomePage.Company = GetCompanyName(context, homePageData.CompanyID);
            zalviroHomePage.UserID = homePageData.User;
            zalviroHomePage.Title = homePageData.Title;
            zalviroHomePage.URL = homePageData.URL;
            zalviroHomePage.Position = homePageData.Position;
            zalviroHomePage.Target = homePageData.Target;
            zalviroHomePage.Display = homePageData.Display;
            // A null thumbnail stays null, which UpdateHomePages handles by storing null again
            // when the data is sent back.
            if (homePageData.Thumbnail != null)
            {
                zalviroHomePage.Thumbnail = Convert.ToBase64String(homePageData.Thumbnail);

            }
            else
            {
                zalviroHomePage.Thumbnail = null;

            }
            zalviroHomePage.PageType = homePageData.PageType;

            return zalviroHomePage;
        }

        /// <summary>
        /// Returns every home page entry of the company, for all users, ordered by Title.
        /// </summary>
        public Secure.ZalviRoHomePage_wcf[] GetHomePages(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    var dataH = context.HomePages
                        .Where(data => data.CompanyID == companyID)
                        .OrderBy(data => data.Title);

                    List<Secure.ZalviRoHomePage_wcf> zalviroHomePages = new List<Secure.ZalviRoHomePage_wcf>();
                    // The query runs as the loop enumerates it, and each row triggers its own
                    // company name lookup inside GetCnDRHomePage.
                    foreach (HomePages homePageData in dataH)
                    {
                        Secure.ZalviRoHomePage_wcf zalviroHomePage = GetCnDRHomePage(context, homePageData); ;
                        zalviroHomePages.Add(zalviroHomePage);
                    }
                    return zalviroHomePages.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Inserts an entry at the position the caller gives, without shifting other entries and
        /// without setting PageType. A null or empty thumbnail string is stored as null here.
        /// </summary>
        public void RestoreHomePage(string company, string userID, string title, string url, int position, string target, bool display, string thumbnail)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    HomePages homePages = new HomePages();
                    homePages.CompanyID = companyID;
                    homePages.User = userID;
                    homePages.Title = title;
                    homePages.URL = url;
                    homePages.Position = position;
                    homePages.Target = target;
                    homePages.Display = display;
                    if (thumbnail != null && thumbnail.Length > 0)
                    {
                        homePages.Thumbnail = Convert.FromBase64String(thumbnail);
                    }
                    else
                    {
                        homePages.Thumbnail = null;
                    }

                    // No existing row is checked first, so any conflict with a stored entry shows
                    // up only when SaveChanges throws, and then it becomes a fault.
                    context.HomePages.Add(homePages);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Same as GetHomePages, but limited to the given user's entries.
        /// </summary>
        public Secure.ZalviRoHomePage_wcf[] GetUserHomePages(string company, string userID)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    var dataH = context.HomePages
                        .Where(data => data.CompanyID == companyID && data.User == userID)
                        .OrderBy(data => data.Title);

                    List<Secure.ZalviRoHomePage_wcf> zalviroHomePages = new List<Secure.ZalviRoHomePage_wcf>();
                    foreach (HomePages homePageData in dataH)
                    {
                        Secure.ZalviRoHomePage_wcf zalviroHomePage = GetCnDRHomePage(context, homePageData); ;
                        zalviroHomePages.Add(zalviroHomePage);
                    }
                    return zalviroHomePages.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }

        }

        /// <summary>
        /// Adds an entry for a user. When position is null, it is placed one past the highest
        /// Position in the whole HomePages table, across all companies and users. For example,
        /// stored positions 0, 1 and 4 give 5.
        /// </summary>
        public void AddHomePage(string company, string userID, string title, string url, int? position, string target, bool display, string thumbnail)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    HomePages homePages = new HomePages();
                    homePages.CompanyID = companyID;
                    homePages.User = userID;
                    homePages.Title = title;
                    homePages.URL = url;
                    if (!position.HasValue)
                    {
                        // The Any check keeps Max from running on an empty table; in that case the
                        // first entry gets position 0.
                        if (context.HomePages.Any())
                        {
                            position = context.HomePages.Select(r => r.Position).Max() + 1;
                        }
                        else
                        {
                            position = 0;
                        }
                    }
                    homePages.Position = position.Value;
                    homePages.Target = target;
                    homePages.Display = display;
                    // Only null maps to null here, so an empty string decodes to a zero-length
                    // byte array. Text that is not valid Base64 throws FormatException before
                    // anything is saved.
                    if (thumbnail != null)
                    {
                        homePages.Thumbnail = Convert.FromBase64String(thumbnail);
                    }
                    else
                    {
                        homePages.Thumbnail = null;
                    }
                    context.HomePages.Add(homePages);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Uses the same position rule as AddHomePage, but stores a PageType and always writes
        /// Display as false with no thumbnail.
        /// </summary>
        public void AddHomePage2(string company, string userID, string title, string url, int? position, string target, string pageType)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    HomePages homePages = new HomePages();
                    homePages.CompanyID = companyID;
                    homePages.User = userID;
                    homePages.Title = title;
                    homePages.URL = url;
                    if (!position.HasValue)
                    {
                        if (context.HomePages.Any())
                        {
                            position = context.HomePages.Select(r => r.Position).Max() + 1;
                        }
                        else
                        {
                            position = 0;
                        }
                    }
                    homePages.Position = position.Value;
                    homePages.Target = target;
                    homePages.PageType = pageType;
                    homePages.Display = false;
                    homePages.Thumbnail = null;
                    context.HomePages.Add(homePages);
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }

        }

        /// <summary>
        /// Deletes the first entry that matches company, user and title, then moves that user's
        /// later entries up by one so the positions stay contiguous. For example, removing position
        /// 2 from 0 to 4 turns 3 and 4 into 2 and 3. If nothing matches, nothing changes.
        /// </summary>
        public void RemoveHomePage(string company, string user, string title)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    var homePage = context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Title == title).FirstOrDefault();
                    if (homePage != null)
                    {
                        context.HomePages.Remove(homePage);
                        // The removed entity still holds its Position after Remove, and the
                        // greater-than filter leaves it out of the shift.
                        int pos = homePage.Position;
                        foreach (var hp in context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Position > pos))
                        {
                            hp.Position--;
                        }
                        // One SaveChanges commits the delete and all the shifts together.
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Moves an entry to newPos and shifts the entries in between by one. Moving from 1 to 3
        /// turns positions 2 and 3 into 1 and 2. Moving from 3 to 1 turns positions 1 and 2 into 2
        /// and 3. newPos is stored as given, with no limit set by the number of entries.
        /// </summary>
        public void MoveHomePage(string company, string user, string title, int newPos)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    var homePage = context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Title == title).FirstOrDefault();
                    if (homePage != null)
                    {
                        var fromPos = homePage.Position;
                        if (fromPos == newPos)
                        {
                            // Leaving here still disposes the context, and nothing is saved.
                            return;
                        }
                        else if (fromPos < newPos)
                        {
                            // The range starts just after fromPos, so the moved entry is not
                            // counted; it gets newPos below.
                            foreach (var hp in context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Position > fromPos && data.Position <= newPos))
                            {
                                hp.Position--;
                            }
                        }
                        else
                        {
                            // The range stops just before fromPos, so only the entries between the
                            // target and the old slot move down one place.
                            foreach (var hp in context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Position >= newPos && data.Position < fromPos))
                            {
                                hp.Position++;
                            }
                        }
                        homePage.Position = newPos;
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Finds the entry by initialTitle. A changed title replaces the row, while an unchanged
        /// title updates URL, Target and PageType in place. If no entry matches, nothing happens.
        /// </summary>
        public void UpdateHomePage(string company, string user, string initialTitle, string title, string url, string target, string pagetype)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    var homePage = context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.Title == initialTitle).FirstOrDefault();
                    if (homePage != null)
                    {
                        if (initialTitle != title)
                        {
                            //Si cambia el title no se puede cambiar en homePage por ser Key, por lo tanto se elimina.
                            context.HomePages.Remove(homePage);
                            //y se crea uno nuevo.
                            HomePages hp = new HomePages();
                            hp.CompanyID = companyID;
                            hp.User = user;
                            hp.Title = title;
                            hp.URL = url;
                            hp.Target = target;
                            hp.PageType = pagetype;
                            // The replacement row copies Position, Display and Thumbnail from the
                            // old one, so its place in the order and its image are kept.
                            hp.Position = homePage.Position;
                            hp.Display = homePage.Display;
                            hp.Thumbnail = homePage.Thumbnail;
                            context.HomePages.Add(hp);
                        }
                        else
                        {
                            //Si no se cambia el title se hace un update.
                            homePage.URL = url;
                            homePage.Target = target;
                            homePage.PageType = pagetype;
                        }
                        // The delete and insert, or the in-place edit, are committed together by
                        // this single save.
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Replaces the user's entries in one save: it removes every row for companyID and userID,
        /// then adds each supplied item. Each new row uses the item's own Company and UserID, not
        /// the method arguments. An empty array simply clears the user's entries.
        /// </summary>
        public void UpdateHomePages(string company, string userID, Secure.ZalviRoHomePage_wcf[] zalviroHomePages)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);

                    var data = context.HomePages.Where(r => r.CompanyID == companyID && r.User == userID);
                    context.HomePages.RemoveRange(data);
                    // A null array throws here, before SaveChanges, so the RemoveRange above is
                    // never committed.
                    foreach (Secure.ZalviRoHomePage_wcf homePageData in zalviroHomePages)
                    {
                        HomePages homePage = new HomePages();
                        // Each item's company is resolved one by one, which runs one lookup per
                        // item.
                        homePage.CompanyID = GetCompanyID(context, homePageData.Company);
                        homePage.User = homePageData.UserID;
                        homePage.Title = homePageData.Title;
                        homePage.URL = homePageData.URL;
                        homePage.Position = homePageData.Position;
                        homePage.Target = homePageData.Target;
                        homePage.Display = homePageData.Display;
                        // Invalid Base64 in any item throws before the save, so none of the
                        // removals or inserts are written.
                        homePage.Thumbnail = homePageData.Thumbnail == null ? null : Convert.FromBase64String(homePageData.Thumbnail);
                        homePage.PageType = homePageData.PageType;
                        context.HomePages.Add(homePage);
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Returns true when the user has an entry in this company whose URL equals the given one.
        /// The comparison runs in the database query.
        /// </summary>
        public bool UserURLHomePageExists(string company, string user, string URL)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    return context.HomePages.Where(data => data.CompanyID == companyID && data.User == user && data.URL == URL).FirstOrDefault() != null;
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion

        #region RSSFeeds

        /// <summary>
        /// Maps an Rssfeed row to its WCF form. A null CompanyID marks a feed that is not tied to a
        /// company, and Company stays null for it. Users and Groups are copied as the stored
        /// strings.
        /// </summary>
        private Secure.CnDRSSFeed_wcf GetCnDRSSFeed(CnDBAIEntities context, Rssfeed rssFeedData)
        {
            Secure.CnDRSSFeed_wcf zalviroRSSFeed = new Secure.CnDRSSFeed_wcf();
            zalviroRSSFeed.RSSID = rssFeedData.RssID;
            zalviroRSSFeed.PubDate = rssFeedData.Pubdate;
            zalviroRSSFeed.Link = rssFeedData.Link;
            zalviroRSSFeed.Title = rssFeedData.Title;
            zalviroRSSFeed.Description = rssFeedData.Description;
            zalviroRSSFeed.ImageURL = rssFeedData.ImageUrl;
            zalviroRSSFeed.Category = rssFeedData.Category;
            if (rssFeedData.CompanyID.HasValue)
            {
                zalviroRSSFeed.Company = GetCompanyName(context, rssFeedData.CompanyID.Value);
            }
            else
            {
                zalviroRSSFeed.Company = null;
            }
            zalviroRSSFeed.Users = rssFeedData.Users;
            zalviroRSSFeed.Groups = rssFeedData.Groups;

            return zalviroRSSFeed;
        }

        /// <summary>
        /// Returns the company's own feeds plus every feed with a null CompanyID, newest Pubdate
        /// first.
        /// </summary>
        public Secure.CnDRSSFeed_wcf[] GetRSSFeeds(string company)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    int companyID = GetCompanyID(context, company);
                    var dataH = context.Rssfeed
                        .Where(data => data.CompanyID == companyID || data.CompanyID == null)
                        .OrderByDescending(data => data.Pubdate);

                    List<Secure.CnDRSSFeed_wcf> zalviroRSSFeeds = new List<Secure.CnDRSSFeed_wcf>();
                    foreach (Rssfeed rssFeedData in dataH)
                    {
                        Secure.CnDRSSFeed_wcf zalviroRSSFeed = GetCnDRSSFeed(context, rssFeedData); ;
                        zalviroRSSFeeds.Add(zalviroRSSFeed);
                    }
                    return zalviroRSSFeeds.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Re-inserts a feed with a caller-chosen RssID using the identity-insert context. Opening
        /// a transaction keeps one connection open, so the SET IDENTITY_INSERT statements and the
        /// insert run in the same session, which SQL Server requires. Only errors inside the inner
        /// try are rolled back and turned into a fault.
        /// </summary>
        public void RestoreDBRSSFeed(int RSSFeed, DateTime pubDate, string link, string title, string description, string imageUrl, string category, string company, string groups)
        {
            Init();

            using (CnDBAIEntitiesInsertIdentity context = new CnDBAIEntitiesInsertIdentity())
            {
                using (var dbTran = context.Database.BeginTransaction())
                {
                    try
                    {
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Rssfeed] ON");
                        RssfeedII rssFeed = new RssfeedII();
                        rssFeed.RssID = RSSFeed;
                        rssFeed.Pubdate = pubDate;
                        rssFeed.Link = link;
                        rssFeed.Title = title;
                        rssFeed.Description = description;
                        rssFeed.ImageUrl = imageUrl;
                        rssFeed.Category = category;
                        // A null or empty company makes a feed with no company, which GetRSSFeeds
                        // returns for every company.
                        if (company != null && company.Length > 0)
                        {
                            rssFeed.CompanyID = GetCompanyID(context, company);
                        }
                        else
                        {
                            rssFeed.CompanyID = null;
                        }
                        rssFeed.Groups = groups;
                        rssFeed = context.RssfeedIIs.Add(rssFeed);
                        context.SaveChanges();
                        // IDENTITY_INSERT is switched off before Commit, and only on the success
                        // path.
                        context.Database.ExecuteSqlCommand("SET IDENTITY_INSERT [dbo].[Rssfeed] OFF");
                        dbTran.Commit();
                    }
                    catch (Exception ex)
                    {
                        dbTran.Rollback();
                        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Filtering is left to the SelectRssfeed function import. It receives the groups joined
        /// with semicolons, the user and topN, so ["Sales", "Admin"] becomes "Sales;Admin". Each
        /// row also carries that user's Browsed and Hidden flags.
        /// </summary>
        public Secure.CnDRSSFeed_wcf[] GetUserRSSFeeds(string company, string userID, string[] groups, int? topN)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    GetCompanyID(context, company);
                    // A null groups array makes string.Join throw ArgumentNullException, which
                    // becomes a fault.
                    var dataH = context.SelectRssfeed(string.Join(";", groups), userID, topN);

                    List<Secure.CnDRSSFeed_wcf> zalviroRSSFeeds = new List<Secure.CnDRSSFeed_wcf>();
                    foreach (SelectRssfeed_Result result in dataH)
                    {
                        Secure.CnDRSSFeed_wcf zalviroRSSFeed = new Secure.CnDRSSFeed_wcf();
                        zalviroRSSFeed.RSSID = result.RssID;
                        zalviroRSSFeed.PubDate = result.Pubdate;
                        zalviroRSSFeed.Link = result.Link;
                        zalviroRSSFeed.Title = result.Title;
                        zalviroRSSFeed.Description = result.Description;
                        zalviroRSSFeed.ImageURL = result.ImageUrl;
                        zalviroRSSFeed.Category = result.Category;
                        zalviroRSSFeed.Browsed = result.Browsed;
                        zalviroRSSFeed.Hidden = result.Hidden;

                        zalviroRSSFeeds.Add(zalviroRSSFeed);
                    }
                    return zalviroRSSFeeds.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Inserts a feed and returns the RssID that the database assigned. Empty description,
        /// image URL, category and groups are stored as null, so an empty string and null are
        /// stored the same way. Title and link are stored as given, and Users is always null.
        /// </summary>
        public int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    Rssfeed Rssfeed = new Rssfeed();
                    Rssfeed.Pubdate = pubDate;
                    Rssfeed.Link = link;
                    Rssfeed.Title = title;
                    Rssfeed.Description = description == string.Empty ? null : description;
                    Rssfeed.ImageUrl = imageUrl == string.Empty ? null : imageUrl;
                    Rssfeed.Category = category == string.Empty ? null : category;
                    if (company != null && company.Length > 0)
                    {
                        Rssfeed.CompanyID = GetCompanyID(context, company);
                    }
                    else
                    {
                        Rssfeed.CompanyID = null;
                    }
                    Rssfeed.Groups = groups == string.Empty ? null : groups;
                    Rssfeed.Users = null;
                    // After SaveChanges, Entity Framework writes the generated identity key back
                    // into the added entity, and that value is what gets returned.
                    Rssfeed = context.Rssfeed.Add(Rssfeed);
                    context.SaveChanges();
                    return Rssfeed.RssID;
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Removes the feed with this id. If there is no such feed, the call does nothing.
        /// </summary>
        public void DeleteRSSFeed(int rssID)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var Rssfeed = context.Rssfeed.Where(data => data.RssID == rssID
                        ).FirstOrDefault();
                    if (Rssfeed != null)
                    {
                        context.Rssfeed.Remove(Rssfeed);
                        context.SaveChanges();

                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Updates the editable fields of an existing feed with the same empty-to-null rule as
        /// AddRSSFeed. CompanyID and Users are left unchanged, and an unknown id does nothing.
        /// </summary>
        public void UpdateRSSFeed(int rssID, DateTime pubdate, string title, string description, string link, string imageurl, string category, string groups)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var Rssfeed = context.Rssfeed.Where(data => data.RssID == rssID
                        ).FirstOrDefault();
                    if (Rssfeed != null)
                    {
                        Rssfeed.Pubdate = pubdate;
                        Rssfeed.Title = title;
                        Rssfeed.Description = description == string.Empty ? null : description;
                        Rssfeed.Link = link;
                        Rssfeed.ImageUrl = imageurl == string.Empty ? null : imageurl;
                        Rssfeed.Category = category == string.Empty ? null : category;
                        Rssfeed.Groups = groups == string.Empty ? null : groups;
                        context.SaveChanges();

                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// On the first hide it creates the user's status row with Browsed false, then sets Hidden.
        /// Calling it again reuses that row, so each feed and user pair keeps a single row.
        /// </summary>
        public void HideRssFeed(int rssID, string user)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var rssFeedStatus = context.RssFeedStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();
                    if (rssFeedStatus == null)
                    {
                        rssFeedStatus = new RssFeedStatus();
                        rssFeedStatus.RssID = rssID;
                        rssFeedStatus.User = user;
                        rssFeedStatus.Browsed = false;
                        context.RssFeedStatus.Add(rssFeedStatus);
                    }
                    rssFeedStatus.Hidden = true;
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        /// <summary>
        /// Only clears Hidden on an existing status row. When the user has no row for this feed,
        /// nothing is written.
        /// </summary>
        public void RestoreRssFeed(int rssID, string user)
        {
            Init();

            try
            {
                using (CnDBAIEntities context = new CnDBAIEntities())
                {
                    var rssFeedStatus = context.RssFeedStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();
                    if (rssFeedStatus != null)
                    {
                        rssFeedStatus.Hidden = false;
                        context.SaveChanges();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
            }
        }

        #endregion
    }
}
