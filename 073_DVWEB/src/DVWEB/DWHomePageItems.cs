/*
 * Reads and writes the session user's home page favourites through DVHomePage, converting between
 * business objects, where thumbnails are base64 strings, and a DataTable from CreateDataTable,
 * where they are byte arrays. Browser updates arrive as JSHomePageItem arrays whose thumbnails are
 * data URLs. These are decoded, numbered by order and passed through the DataTable update, so the
 * size check covers both paths. For display, thumbnails become PNG data URLs or PNG files in a
 * per-user folder. Each favourite's URL is mapped to CSS class names: external, unknown, or a
 * local page category found by file name and, for executable menu items, by the menu item its
 * query string resolves to.
 */
namespace DVWEB
{
  using ZalviRo.Configuration.Repositories;
  using ZalviRo.Core.Strings;
  using ZalviRo.Driver.Interop.Secure;
  using DVBLL;
  using System;
  using System.Collections.Generic;
  using System.Data;
  using System.Drawing;
  using System.IO;
  using System.Linq;
  using System.Web;
  using System.Collections.Specialized;

  /// <summary>
  /// The current session user's home page favourites, always stored under the fixed
  /// "__defaultZalviRoCompany" key. Also derives thumbnail files, data URLs and CSS classes for
  /// them.
  /// </summary>
  public static class DWHomePageItems
  {
    /// <summary>
    /// Fetches the SQL client connection string from Repositories as a secure string and returns it
    /// as plain text; a failure is written to the ASP.NET trace and rethrown unchanged, so callers
    /// still see the original exception.
    /// </summary>
    public static string GetDWHomePageItemsCnxString()
    {
      string DWHomePageItemsCnx = "";

      try
      {
        Repositories repo = new Repositories();

        DWHomePageItemsCnx = repo.GetCnDBAIConnectionSecureString(TargetDataProvider.SqlClient).ToNonSecureString();
      }
      catch (Exception ex)
      {
        HttpContext.Current.Trace.Write("DWHighLightItems.GetHighLightItemsCnxString ERROR", ex.Message);
        throw;
      }

      return DWHomePageItemsCnx;
    }

    /// <summary>
    /// Column order matters because GetHomePageItems and the JSHomePageItem overload add rows by
    /// position, and column names matter because UpdateHomePageItems, GetThumbnailUrl and
    /// GetThumbnailCssClass read cells by name.
    /// </summary>
    public static DataTable CreateDataTable()
    {
      return new DataTable
      {
        Columns =
        {
          new DataColumn("User", typeof (string)),
          new DataColumn("Title", typeof (string)),
          new DataColumn("URL", typeof (string)),
          new DataColumn("Position", typeof (Int32)),
          new DataColumn("Target", typeof (string)),
          new DataColumn("Display", typeof (bool)),
          new DataColumn("Thumbnail", typeof (byte[]))
        }
      };
    }

    public static DataTable GetHomePageItems()
    {
      var dt = CreateDataTable();

      // Each stored favourite becomes one row; a null base64 thumbnail stays null so the cell
      // tests true with IsNull, while non-null text must be valid base64 or
      // Convert.FromBase64String throws.
      foreach (IZalviRoHomePage homePage in new DVHomePage().GetUserHomePages("__defaultZalviRoCompany", DWState.DVUser.User))
        dt.Rows.Add(new object[]
        {
          homePage.UserID,
          homePage.Title,
          homePage.URL,
          homePage.Position,
          homePage.Target,
          homePage.Display,
          homePage.Thumbnail == null ? null : Convert.FromBase64String(homePage.Thumbnail)
        });

      return dt;
    }

    /// <summary>
    /// Adds one favourite for the session user under the fixed company key; only the title and URL
    /// come from the caller, the other arguments are fixed.
    /// </summary>
    public static void InsertHomePageItem(string Title, string URL)
    {
      new DVHomePage().AddHomePage("__defaultZalviRoCompany", DWState.DVUser.User, Title, URL,
        null, "_self", false, null);
    }

    /// <summary>
    /// Deletion is keyed by title alone within the session user's favourites.
    /// </summary>
    public static void DeleteHomePageItem(string Title)
    {
      new DVHomePage().DeleteHomePage("__defaultZalviRoCompany", DWState.DVUser.User, Title);
    }

    /// <summary>
    /// Replaces the user's favourites with the rows of dt in a single UpdateHomePages call, using
    /// the session user for every page. Title, URL, Target, Position and Display must be non-null,
    /// since the direct casts throw on DBNull.
    /// </summary>
    public static void UpdateHomePageItems(DataTable dt)
    {
      string dvUser = DWState.DVUser.User;

      var rows = dt.AsEnumerable();

      List<ZalviroHomePage> pages = new List<ZalviroHomePage>();
      foreach (DataRow row in rows)
      {
        if (!row.IsNull("Thumbnail"))
        {
          // The limit applies to decoded bytes, 102400 (100 KiB); the base64 text is about a third
          // larger. Throwing here happens before UpdateHomePages, so one oversized thumbnail
          // leaves all stored favourites unchanged.
          if (((byte[])row["Thumbnail"]).Length > 102400)
            throw new Exception("Thumbnail is too big!");
        }
        ZalviroHomePage page = new ZalviroHomePage("__defaultZalviRoCompany", dvUser,
            (string)row["Title"], 
            (string)row["URL"], 
            (int)row["Position"],
            (string)row["Target"], 
            (bool)row["Display"],
            row.IsNull("Thumbnail") ? 
            null : Convert.ToBase64String((byte[])row["Thumbnail"]));

        pages.Add(page);
      }

      new DVHomePage().UpdateHomePages("__defaultZalviRoCompany", DWState.DVUser.User, pages.ToArray<IZalviRoHomePage>());
    }

    /// <summary>
    /// Positions are assigned 0, 1, 2 in array order, so the browser's order becomes the stored
    /// order; e.g. three items get 0, 1 and 2 whatever positions they had before. Thumbnails that
    /// are not image data URLs become null.
    /// </summary>
    public static void UpdateHomePageItems(JSHomePageItem[] pages)
    {
      DataTable dt = CreateDataTable();
      int position = 0;
      string dvUser = DWState.DVUser.User;

      foreach (JSHomePageItem page in pages)
      {
        dt.Rows.Add(
          dvUser,
          page.title,
          page.link,
          position++,
          page.target,
          page.display,
          GetThumbnailBytes(page.thumbnail)
          );
      }

      // Routing through the DataTable overload applies the same thumbnail size limit and casts.
      UpdateHomePageItems(dt);
    }

    /// <summary>
    /// Returns Global.ThumbFolder combined with the user name, creating the directory on first use
    /// so that image.Save in GetThumbnailPath has somewhere to write.
    /// </summary>
    private static string GetThumbnailFolder(string user)
    {
      string folder = Path.Combine(Global.ThumbFolder, user);
      if (!Directory.Exists(folder))
      {
        Directory.CreateDirectory(folder);
      }
      return folder;
    }


    /// <summary>
    /// The MIME type is declared as image/png whatever format the stored bytes hold; returns null
    /// when the row has no thumbnail.
    /// </summary>
    public static string GetThumbnailUrl(DataRow favorite)
    {
      if ( ! favorite.IsNull("Thumbnail"))
      {
        return new DataUrl((byte[])favorite["Thumbnail"], "image/png").ToString();
      }

      return null;
    }

    /// <summary>
    /// Inverse of GetThumbnailUrl: returns the decoded bytes only for a parsable data URL whose
    /// type is image, else null. The DataUrl is disposed in finally even when the early return is
    /// taken.
    /// </summary>
    public static byte[] GetThumbnailBytes(string thumbnail)
    {
      DataUrl dataUrl;
      if (!string.IsNullOrEmpty(thumbnail) && DataUrl.TryParseDataUrl(thumbnail, out dataUrl))
      {
        try
        {
          if (dataUrl.IsImage)
          {
            return dataUrl.GetBytes();
          }
        }
        finally
        {
          dataUrl.Dispose();
        }
      }
      return null;
    }

    /// <summary>
    /// Three outcomes for non-empty input: an image data URL is decoded, written as a new PNG in
    /// the user's folder and its path returned; a non-image data URL gives null; any other string
    /// is treated as a file reference and combined with the user's folder via
    /// DVDocHelper.GetFilenameAndQueryStringFromPath. Empty or null input gives null.
    /// </summary>
    public static string GetThumbnailPath(string user, string thumbnail)
    {
      string path = null;
      if (!string.IsNullOrEmpty(thumbnail))
      {
        DataUrl dataUrl;
        if (DataUrl.TryParseDataUrl(thumbnail, out dataUrl))
        {
          try
          {
            if (dataUrl.IsImage)
            {
              path = Path.Combine(GetThumbnailFolder(user),
                                  Path.GetRandomFileName().Replace(".", "") + ".png");
              Bitmap image = null;
              try
              {
                image = dataUrl.GetBitmap();
              }
              catch (ArgumentException)
              {
                // The Bitmap constructor raises ArgumentException for bytes that are not a
                // readable image; it is reported as InvalidDataException instead, and no file is
                // written.
                throw new InvalidDataException();
              }
              image.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            else
            {
              path = null;
            }
          }
          finally
          {
            dataUrl.Dispose();
          }
        }
        else
        {
          path = Path.Combine(GetThumbnailFolder(user), 
            DVDocHelper.GetFilenameAndQueryStringFromPath(thumbnail));
        }
      }
      else
      {
        path = null;
      }
      return path;
    }


    /// <summary>
    /// Makes a value usable as a CSS class name: null gives "_null_", dots become "_d_" and slashes
    /// "_sl_", so "a.b/c" becomes "a_d_b_sl_c".
    /// </summary>
    private static string String2HTMLclassname(string s)
    {
      if( s == null)
      {
        return "_null_";
      }
      return s.Replace(".", "_d_").Replace("/", "_sl_");
    }

    /// <summary>
    /// Groups the local pages listed in _pageCategory; Other covers every file name not in that
    /// table.
    /// </summary>
    private enum PageCategory
    {
      Menu,
      MenuFolder,
      MenuSharedFolder,
      MenuFileFolder,
      MenuWFVFolder,
      MenuExeItem,
      Task,
      Parameter,
      Creation,
      Flow,
      Other
    }

    /// <summary>
    /// Keys are bare file names matched with the dictionary's default case-sensitive comparer, so
    /// "tasks.aspx" is not found and falls to Other.
    /// </summary>
    static Dictionary<string, PageCategory> _pageCategory = new Dictionary<string, PageCategory>()
    {
      { "Create.aspx", PageCategory.Creation },
      { "Dashboard.aspx", PageCategory.Creation },
      { "PivoteTable.aspx", PageCategory.Creation },
      { "Display.ashx", PageCategory.MenuExeItem },
      { "Display.aspx", PageCategory.MenuExeItem },
      { "Download.ashx", PageCategory.MenuExeItem },
      { "Menu.aspx", PageCategory.Menu },
      { "MenuItemFileFolder.apsx", PageCategory.MenuFileFolder },
      { "MenuItemFolder.aspx", PageCategory.MenuFolder },
      { "MenuShareFolder.aspx", PageCategory.MenuSharedFolder },
      { "Query.ashx", PageCategory.MenuExeItem },
      { "QueryWithRWSState.ashx", PageCategory.MenuExeItem },
      { "WebQuery.ashx", PageCategory.MenuExeItem },
      { "ShowParameters.ashx", PageCategory.MenuExeItem },
      { "WFVFolder.aspx", PageCategory.MenuWFVFolder },
      { "Admin.aspx", PageCategory.Parameter },
      { "HomePages.aspx", PageCategory.Parameter },
      { "Identification.aspx", PageCategory.Parameter },
      { "View.aspx", PageCategory.Parameter },
      { "EditRSS.aspx", PageCategory.Flow },
      { "ExportTask.aspx", PageCategory.Task },
      { "GenericTask.aspx", PageCategory.Task },
      { "ImportTasks.aspx", PageCategory.Task },
      { "Planify.aspx", PageCategory.Task },
      { "RunSchedule.ashx", PageCategory.Task },
      { "Schedule.aspx", PageCategory.Task },
      { "Schedules.aspx", PageCategory.Task },
      { "SQLTask.aspx", PageCategory.Task },
      { "Tasks.aspx", PageCategory.Task },
    };

    /// <summary>
    /// Resolves the query string to a menu item through DWDisplay.GetMenuItemFromQS, which fills
    /// the ref variables. A file item gives classes for its type and extension, an executable item
    /// the runtime type name of the object; any exception, or no matching item, gives the generic
    /// portal class.
    /// </summary>
    private static string GetThumbnailCssClass(DVUser dvUser, NameValueCollection query)
    {
      DVMenu menu = null;
      DVMenuSharedFolderItem menuSharedFolder = null;
      DVMenuItem menuFolder = null;
      DVMenuItem exeTasks = null;
      DVFileItem wfvFolder = null;
      DVFileItem fileFolder = null;

      try
      {
        DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, query, true, ref menu,
          ref menuSharedFolder, ref menuFolder, ref wfvFolder, ref fileFolder, ref exeTasks);

        // Each returned fragment starts with a space so the caller can append fragments straight
        // into one class attribute value.
        if (fileFolder != null)
          return " zalviro" + fileFolder.Type.ToString() + " zalviro" + String2HTMLclassname(fileFolder.Extension);
        else if (exeTasks != null)
          return " zalviro" + exeTasks.GetType().Name.ToString();
      }
      catch
      {
      }

      return " zalviroWebPortalLink";
    }

    /// <summary>
    /// Classifies a local page by the file name of its path alone; only MenuExeItem pages need the
    /// query string, which is parsed and resolved further.
    /// </summary>
    private static string GetThumbnailCssClass(DVUser dvUser, string path, string query)
    {
      if (string.IsNullOrEmpty(path)) return " zalviroUnknownLink";

      var file = Path.GetFileName(path);

      PageCategory category = PageCategory.Other;
      if (_pageCategory.ContainsKey(file))
      {
        category = _pageCategory[file];
      }
      switch (category)
      {
        case PageCategory.Creation: return " zalviroCreationLink";
        case PageCategory.Flow: return " zalviroFlowLink";
        case PageCategory.Menu: return " zalviroDVMenu";
        case PageCategory.MenuExeItem: return GetThumbnailCssClass(dvUser, HttpUtility.ParseQueryString(query) );
        case PageCategory.MenuFileFolder: return " zalviroFolder";
        case PageCategory.MenuFolder: return " zalviroDVMenuFolderItem";
        case PageCategory.MenuSharedFolder: return " zalviroDVMenuSharedFolderItem";
        case PageCategory.MenuWFVFolder: return " zalviroWFVFolder";
        case PageCategory.Parameter: return " zalviroParameterLink";
        case PageCategory.Task: return " zalviroTaskLink";
      }

      return " zalviroWebPortalLink";
    }

    public static string GetThumbnailCssClass(DVUser dvUser, DataRow favorite, string host)
    {
      string thumbCss = favorite.IsNull("Thumbnail") ? " zalviroDefaultThumbnail" : " zalviroCustomThumbnail";
      Uri uri;
      if (Uri.TryCreate(((string)favorite["URL"]), UriKind.Absolute, out uri))
      {
        if (string.Compare(uri.Host, host, true) == 0 || string.Compare(uri.Host, "localhost", true) == 0 || string.Compare(uri.Host, "127.0.0.1", true) == 0)
        {
          return thumbCss + GetThumbnailCssClass(dvUser, uri.AbsolutePath, uri.Query);
        }
        return thumbCss + " zalviroExternalLink";
      }
      return thumbCss + " zalviroUnknownLink";
    }

    /// <summary>
    /// Checks whether the session user, DWState.DVUser.User, already has a favourite with this
    /// title under the fixed company key.
    /// </summary>
    public static bool IsDuplicate(DVUser dvUser, string title)
    {
      return new DVHomePage().UserHomePageExists(
        "__defaultZalviRoCompany",
        DWState.DVUser.User,
        title);
    }
  }
}
