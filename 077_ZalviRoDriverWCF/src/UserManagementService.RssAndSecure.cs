/*
 * Persists per-user read and hidden flags for RSS feeds and news items, runs security data exports
 * through a late-bound update object, wipes a company's data, and keeps a table of
 * application/module edit locks. Each public method calls Init() first, then opens its own
 * CnDBAIEntities context for the call. Failures reach the client as a FaultException whose text
 * comes from GetInnerExceptionsMessage. A lock counts as live while its status is 1 and less than
 * one minute has passed since lockTime; LockApp and GetAppCurrentUserLocking enforce that window.
 * The bTraceLEO flag, set by EnableLogging, decides whether LEO secure events are sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using ZalviRo.Configuration;
using ZalviRo.LEO;
using ZalviRo.Driver.WCF.Secure;

using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.DataFormat.Converters;
using System.Data.Entity;
using System.Security.Cryptography;
using ZalviRo.OAuth2.Dto;
using System.Security.AccessControl;
using ZalviRo.Driver.WCF.OAuth2;
using System.Security.Cryptography.X509Certificates;

using ZalviRo.Security.Cryptography;

namespace ZalviRo.Driver.WCF
{
  public partial class UserManagementService :
    IZalviRoLogManager,
    ILastExports,
    IOAuth2Module,
    IFileManager,
    IMenuBuilderManager,
    IHomePage,
    IRSSFeeds,
    ISecure,
    IRights,
    IDDIs,
    IMenus,
    IProperties,
    ICompanies,
    IGroups,
    IUsers,
    IUsersGroups
  {
    #region IRSSFeeds implementation

    /// <summary>
    /// Works as an upsert on RssFeedStatus. It finds the row for the (rssID, user) pair, creates
    /// one when absent, then sets Browsed, and commits both steps in one SaveChanges call.
    /// </summary>
    public void BrowseRssFeed(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          // FirstOrDefault means only the first matching row is changed if several rows exist for
          // the same pair.
          RssFeedStatus item = ctx.RssFeedStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item == null)
          {
            // A new row starts with Hidden false, so browsing a feed for the first time never
            // hides it.
            item = new RssFeedStatus();
            item.RssID = rssID;
            item.User = user;
            item.Hidden = false;
            ctx.RssFeedStatus.Add(item);
          }

          // Set after the if, so an existing row and a newly added row both end with Browsed true.
          item.Browsed = true;
          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        // Only the message built from the exception and this method's name and declaring type goes
        // into the fault; the exception object itself is not attached.
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Same upsert as BrowseRssFeed, but on RssNewStatus and setting Hidden. A new row starts with
    /// Browsed false, so hiding an unseen item does not mark it as read.
    /// </summary>
    public void HideRssNew(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          RssNewStatus item = ctx.RssNewStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item == null)
          {
            item = new RssNewStatus();
            item.RssID = rssID;
            item.User = user;
            item.Browsed = false;
            ctx.RssNewStatus.Add(item);
          }

          item.Hidden = true;
          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Only clears Hidden on an existing row. With no row, the item was never hidden, so nothing is
    /// created and nothing is saved.
    /// </summary>
    public void RestoreRssNew(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          RssNewStatus item = ctx.RssNewStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item != null)
          {
            item.Hidden = false;
            ctx.SaveChanges();
          }
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Mirrors BrowseRssFeed for news items: creates the RssNewStatus row with Hidden false when
    /// missing, then marks it browsed.
    /// </summary>
    public void BrowseRssNew(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          RssNewStatus item = ctx.RssNewStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item == null)
          {
            item = new RssNewStatus();
            item.RssID = rssID;
            item.User = user;
            item.Hidden = false;
            ctx.RssNewStatus.Add(item);
          }

          item.Browsed = true;
          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    public void PurgeRssFeeds(DateTime before)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          // The cutoff date is passed unchanged to the context's PurgeRssfeed call. Which rows it
          // removes is decided there, not here.
          ctx.PurgeRssfeed(before);
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Returns false when no status row exists, so an item the user never touched counts as
    /// visible.
    /// </summary>
    public bool IsRssNewHidden(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          bool ret = false;

          RssNewStatus item = ctx.RssNewStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item != null)
          {
            ret = item.Hidden;
          }
          
          return ret;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Returns false when no status row exists, so an item the user never touched counts as unread.
    /// </summary>
    public bool IsRssNewBrowsed(int rssID, string user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          bool ret = false;

          RssNewStatus item = ctx.RssNewStatus.Where(data => data.RssID == rssID && data.User == user).FirstOrDefault();

          if (item != null)
          {
            ret = item.Browsed;
          }

          return ret;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    public void PurgeRssNewStatus(string[] rssIDs)
    {
      Init();
      
      try
      {
        // Packs all IDs into one argument, for example {"12", "40"} becomes "12;40". A null array
        // makes String.Join throw inside the try, so the caller receives a fault.
        string rssID = String.Join(";", rssIDs);

        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          ctx.PurgeRssNewStatus(rssID);
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    #endregion

    #region ISecure implementation

    /// <summary>
    /// Apply Security
    /// </summary>
    public void ApplySecurity()
    {
      Init();

      try
      {
        // The event is sent before the export runs, so it is logged even when the export then
        // fails.
        if (bTraceLEO)
        {
          SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.ApplySecurity, SecureLeoXmlEvent.SecureItemType.None, null, null);
        }
        // Late-bound COM object created from its ProgID (CreateUpdateServerDataFiles).
        dynamic theObj = CreateUpdateServerDataFiles();
        // Dynamic dispatch resolves UpdateDataNOGUI at run time. A missing member or bad argument
        // surfaces as an exception caught below. This method always passes ExportSecureDbAll,
        // whereas UpdateSecureDatFiles uses the caller's flags.
        theObj.UpdateDataNOGUI(UpdateFlags.ExportSecureDbAll);

      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }
    /// <summary>
    /// The engine's COM server UPDTDATF.UpdateServerDataFilesXO by its ProgID; where COM is not at hand
    /// (the ProgID not registered, or Mono: no unmanaged activation) its stand-in class (stubs/UPDTDATF).
    /// </summary>
    private static object CreateUpdateServerDataFiles()
    {
      // Creates a fresh instance on every call; nothing is cached between calls.
      Type type;
      try
      {
        // With throwOnError false, an unregistered ProgID yields null instead of an exception,
        // which leads to the fallback below.
        type = Type.GetTypeFromProgID("UPDTDATF.UpdateServerDataFilesXO", false);
      }
      catch (NotImplementedException)
      {
        // NotImplementedException is handled the same way as an unregistered ProgID.
        type = null;
      }
      // Activator.CreateInstance needs a public parameterless constructor on whichever type is
      // chosen.
      return Activator.CreateInstance(type ?? typeof(UPDTDATF.UpdateServerDataFilesXO));
    }

    /// <summary>
    /// UpdateSecureDatFiles
    /// </summary>
    public void UpdateSecureDatFiles(UpdateFlags flags)
    {
      // Unlike ApplySecurity, this sends no LEO event before the update. It reports only failures.
      Init();

      try
      {
        dynamic theObj = CreateUpdateServerDataFiles();
        theObj.UpdateDataNOGUI(flags);
      }
      catch (Exception ex)
      {
        // The message is built once so the LEO error report and the fault carry the same text.
        String error = GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name);
        if (bTraceLEO)
        {
          // The error is tagged with the ApplySecurity action and an empty item name, whatever
          // flags were passed in.
          SendLeoSecureError(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.ApplySecurity, SecureLeoXmlEvent.SecureItemType.None, "", error, null);
        }
        throw new FaultException(error);
      }
    }
    /// <summary>
    /// Purge database
    /// </summary>
    public void CleanCnDBAIDatabase(string company)
    {
      // Resolves the company name to its ID through GetCompanyID, then marks every matching row in
      // each set for deletion. Nothing is written until the single SaveChanges at the end, which
      // in Entity Framework runs in one transaction, so either all removals apply or none do.
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          int companyID = GetCompanyID(ctx, company);
          
          // RemoveRange enumerates the query, so all matching rows are loaded into the context
          // before being marked deleted.
          var ddis = ctx.DDI.Where(data => data.CompanyID == companyID);
          
          ctx.DDI.RemoveRange(ddis);

          var users = ctx.Users.Where(data => data.CompanyID == companyID);
          
          ctx.Users.RemoveRange(users);

          var usersDomains = ctx.User_Domains.Where(data => data.CompanyID == companyID);
          
          ctx.User_Domains.RemoveRange(usersDomains);

          var usersDomainsLinks = ctx.User_Domain_Links.Where(data => data.CompanyID == companyID);
          ctx.User_Domain_Links.RemoveRange(usersDomainsLinks);

          var menus = ctx.Menus.Where(data => data.CompanyID == companyID);
          ctx.Menus.RemoveRange(menus);

          var menuLinks = ctx.Menu_Links.Where(data => data.CompanyID == companyID);
          
          ctx.Menu_Links.RemoveRange(menuLinks);

          var passwords = ctx.Passwords.Where(data => data.CompanyID == companyID);
          ctx.Passwords.RemoveRange(passwords);

          var parameters = ctx.ModParam.Where(data => data.CompanyID == companyID);
          ctx.ModParam.RemoveRange(parameters);

          var userParameters = ctx.ModParamUserValue.Where(data => data.CompanyID == companyID);
          ctx.ModParamUserValue.RemoveRange(userParameters);

          var parameterValues = ctx.ModParamValue.Where(data => data.CompanyID == companyID);
          ctx.ModParamValue.RemoveRange(parameterValues);

          // Rights, HomePages, Rssfeed and RssFeedStatus are selected with no CompanyID filter.
          // These sets are emptied entirely, not just for the given company.
          var rights = ctx.Rights.Select(data => data);
          ctx.Rights.RemoveRange(rights);

          var userRights = ctx.UserRights.Where(data => data.CompanyID == companyID);
          ctx.UserRights.RemoveRange(userRights);

          var userDomainRights = ctx.UserDomainRights.Where(data => data.CompanyID == companyID);
          
          ctx.UserDomainRights.RemoveRange(userDomainRights);

          var homepages = ctx.HomePages.Select(data => data);
          ctx.HomePages.RemoveRange(homepages);

          var rssfeeds = ctx.Rssfeed.Select(data => data);
          ctx.Rssfeed.RemoveRange(rssfeeds);

          var rssfeedStatus = ctx.RssFeedStatus.Select(data => data);
          ctx.RssFeedStatus.RemoveRange(rssfeedStatus);

          // This one call commits every removal queued above.
          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Returns false when another user holds a live lock on the app and module. Otherwise the
    /// caller takes the lock and the result is true. Example: "ann" locks at 10:00:00. "bob"
    /// calling at 10:00:30 gets false. At 10:01:00 the check dt &lt; lockTime + 1 minute fails, so
    /// bob takes over the row.
    /// </summary>
    public Boolean LockApp(String user, String app, String module)
    {
      DateTime dt;
      
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          // Local time is used both for the comparison and as the stored lockTime, so both use the
          // same clock. LEO events use UTC instead.
          dt = DateTime.Now;
          
          //Check if somebody else already locked the app
          zalviroSecureLock lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase) && data.user.Equals(user, StringComparison.CurrentCultureIgnoreCase) == false && dt < DbFunctions.AddMinutes(data.lockTime, 1) && data.status == 1).FirstOrDefault();

          // The lookup above skips the caller's own rows, so the current holder calling again
          // never gets false. A repeat call renews lockTime, which is how a holder keeps the lock
          // beyond one minute.
          if (lockFound != null)
          {
            return false;
          }

          // This second lookup ignores user and status. It reuses the first row for the app and
          // module, whoever owned it, and overwrites its owner.
          lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

          if (lockFound == null)
          {
            // Reached only when the app and module have no row at all.
            lockFound = new zalviroSecureLock();

            lockFound.lockApp = app;

            lockFound.lockModule = module;

            ctx.zalviroSecureLock.Add(lockFound);
          }

          lockFound.user = user;
          
          lockFound.lockTime = dt;
          
          // Status 1 marks the lock active. UnlockApp sets it to 0 but keeps the row.
          lockFound.status = 1;
          
          ctx.SaveChanges();

          return true;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Matches only the caller's row. It sets status to 0 and keeps the row for LockApp to reuse.
    /// It returns true even if the lock had already expired, and false when the caller has no row.
    /// </summary>
    public Boolean UnlockApp(String user, String app, String module)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          zalviroSecureLock lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase) && data.user.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

          if (lockFound != null)
          {
            lockFound.status = 0;
            
            ctx.SaveChanges();
            
            return true;
          }

          return false;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Unlike UnlockApp, this deletes the caller's row. A later LockApp for the same app and module
    /// then adds a new row.
    /// </summary>
    public Boolean RemoveLockApp(String user, String app, String module)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          zalviroSecureLock lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase) && data.user.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

          if (lockFound != null)
          {
            ctx.zalviroSecureLock.Remove(lockFound);
            
            ctx.SaveChanges();
            
            return true;
          }

          return false;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Returns the holder of a live lock, or null when there is none. No user is excluded, so the
    /// caller's own lock is reported too.
    /// </summary>
    public String GetAppCurrentUserLocking(String app, String module)
    {
      DateTime dt;
      
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {

          dt = DateTime.Now;
          //Search if an user lock this app
          zalviroSecureLock lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase) && dt < DbFunctions.AddMinutes(data.lockTime, 1) && data.status == 1).FirstOrDefault();

          if (lockFound != null)
          {
            return lockFound.user;
          }

          return null;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Checks status only, not lockTime. It can return true for a lock more than a minute old,
    /// which LockApp would already let another user take over.
    /// </summary>
    public Boolean IsAppLockedByUser(String user, String app, String module)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          zalviroSecureLock lockFound = ctx.zalviroSecureLock.Where(data => data.lockApp == app && data.lockModule.Equals(module, StringComparison.CurrentCultureIgnoreCase) && data.user.Equals(user, StringComparison.CurrentCultureIgnoreCase)).FirstOrDefault();

          if (lockFound != null)
          {
            return (lockFound.status == 1);
          }

          return false;
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Deletes every lock row for all apps, modules and users. This private helper does not call
    /// Init, unlike the public methods.
    /// </summary>
    private void RemoveAllLocks()
    {
      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          IQueryable<zalviroSecureLock> locks = ctx.zalviroSecureLock.Select(data => data);

          ctx.zalviroSecureLock.RemoveRange(locks);

          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Removes every row owned by the user across all apps and modules, whether active or released.
    /// </summary>
    public void RemoveAllLocksForUser(String user)
    {
      Init();

      try
      {
        using (CnDBAIEntities ctx = new CnDBAIEntities())
        {
          IQueryable<zalviroSecureLock> locks = ctx.zalviroSecureLock.Where(data => data.user.Equals(user, StringComparison.CurrentCultureIgnoreCase));

          ctx.zalviroSecureLock.RemoveRange(locks);

          ctx.SaveChanges();
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Sets bTraceLEO, which gates the events sent by ApplySecurity and the SendLeoEvent methods,
    /// and the error report in UpdateSecureDatFiles. There is no try block, so only Init can throw
    /// here.
    /// </summary>
    public void EnableLogging(Boolean bEnable)
    {
      Init();
      
      bTraceLEO = bEnable;
    }

    /// <summary>
    /// Sends the same event as ApplySecurity, without running the export. Nothing happens when
    /// tracing is off.
    /// </summary>
    public void SendLeoEventApplySecurity()
    {
      Init();

      try
      {
        if (bTraceLEO)
        {
          SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.ApplySecurity, SecureLeoXmlEvent.SecureItemType.None, null, null);
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Sends a RestoreBackup event with no item type or details. Nothing happens when tracing is
    /// off.
    /// </summary>
    public void SendLeoEventRestoreBackup()
    {
      Init();

      try
      {
        if (bTraceLEO)
        {
          SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.RestoreBackup, SecureLeoXmlEvent.SecureItemType.None, null, null);
        }
      }
      catch (Exception ex)
      {
        throw new FaultException(GetInnerExceptionsMessage(ex, MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name));
      }
    }

    /// <summary>
    /// Sends a SaveBackup event with no item type or details. Nothing happens when tracing is off.
    /// </summary>
    public void SendLeoEventSaveBackup()
    {
      Init();

      try
      {
        if (bTraceLEO)
        {
          SendLeoSecureEvent(DateTime.UtcNow, SecureLeoXmlEvent.SecureAction.SaveBackup, SecureLeoXmlEvent.SecureItemType.None, null, null);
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
