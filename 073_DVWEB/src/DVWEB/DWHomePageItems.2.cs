/*
 * Reads, saves and classifies the current user's home page links. Every stored call targets one
 * fixed company key and the user held in DWState. Rows move as DataTables laid out by
 * CreateDataTable. GetHomePageItems decodes stored base64 thumbnails into bytes, and the
 * UpdateHomePageItems overloads encode them back before replacing the stored list. Thumbnails sent
 * by the client arrive as data URLs and are read through DataUrl. GetThumbnailCssClass turns a
 * link into a CSS class list using its host, its page file name and, for executable menu items,
 * the menu item resolved from its query string.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using ZalviRo.Configuration.Repositories;
using ZalviRo.Core.Strings;
using ZalviRo.Driver.Interop.Secure;
using DVBLL;

namespace DVWEB {
	public static class DWHomePageItems 
    {
        /// <summary>
        /// Represents a page item's category.
        /// </summary>
        private enum PageCategory {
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
        /// Fetches the OLE DB connection string as a SecureString and returns it as plain text. A
        /// failure is written to the current request's trace and then rethrown, so callers still
        /// receive the exception.
        /// </summary>
        public static string GetDWHomePageItemsCnxString()
        {
            string s = "";
            try
            {
                Repositories repos = new Repositories ();
                System.Security.SecureString ss = repos.GetCnDBAIConnectionSecureString (TargetDataProvider.OleDb);
                s = ss.ToNonSecureString();
            }
            catch ( System.Exception ex )
            {
                HttpContext.Current.Trace.Write ("DWHighLightItems.GetHighLightItemsCnxString ERROR", ex.Message);
                throw;
            }

            return s;
        }

        /// <summary>
        /// The column order matters, because GetHomePageItems and the JSHomePageItem overload fill
        /// rows by position.
        /// </summary>
        public static DataTable CreateDataTable()
        {
            return new DataTable ()
                   {
                       Columns =
                       {
                           new DataColumn ("User", typeof(string)),
                           new DataColumn ("Title", typeof(string)),
                           new DataColumn ("URL", typeof(string)),
                           new DataColumn ("Position", typeof(int)),
                           new DataColumn ("Target", typeof(string)),
                           new DataColumn ("Display", typeof(bool)),
                           new DataColumn ("Thumbnail", typeof(byte[]))
                        }
                   };
        }

        public static DataTable GetHomePageItems()
        {
            DataTable dt = CreateDataTable();

            string cmp;
            
            // The same company literal appears in every DVHomePage call here, so reads, inserts,
            // deletes and updates all use one key.
            cmp = "__defaultZalviRoCompany";

            DVHomePage page = new DVHomePage ();

            IZalviRoHomePage[] pages = page.GetUserHomePages ( cmp, DWState.DVUser.User );
            foreach (IZalviRoHomePage pg in pages)
            {
                // Rows are filled in column order. A stored base64 thumbnail is decoded to bytes,
                // and a null thumbnail leaves the cell null, which the later IsNull checks detect.
                dt.Rows.Add (new object []
                {
                    pg.UserID,
                    pg.Title,
                    pg.URL,
                    pg.Position,
                    pg.Target,
                    pg.Display,
                    pg.Thumbnail == null ? null : Convert.FromBase64String(pg.Thumbnail)
                });
            }

            return dt;
        }

        public static void InsertHomePageItem ( string Title, string URL )
        {
            DVHomePage page = new DVHomePage ();

            // Stores the new page with target "_self", display false and null in both remaining
            // slots.
            page.AddHomePage ( "__defaultZalviRoCompany", DWState.DVUser.User, Title, URL, null, "_self", false, null );
        }

        public static void DeleteHomePageItem ( string Title )
        {
            DVHomePage page = new DVHomePage ();

            // The page is matched by title alone, as in IsDuplicate.
            page.DeleteHomePage ( "__defaultZalviRoCompany", DWState.DVUser.User, Title );
        }

        /// <summary>
        /// Replaces the user's whole page list in one UpdateHomePages call. Title, URL, Position,
        /// Target and Display must be non-null and of their column types, or the casts throw. Only
        /// Thumbnail may be null.
        /// </summary>
        public static void UpdateHomePageItems ( DataTable dt )
        {
            string currentUser = DWState.DVUser.User;

            IEnumerable<DataRow> rows = dt.AsEnumerable ();
            List<ZalviroHomePage> pages = new List<ZalviroHomePage>();

            foreach (DataRow row in rows)
            {
                if ( !row.IsNull ( "Thumbnail" ) ) {
                    byte[] thumbnail = (byte[])row [ "Thumbnail" ];
                    // The limit is 102400 bytes of decoded image. One oversized row aborts the
                    // whole update before anything is stored, because the store call only runs
                    // after the loop.
                    if ( thumbnail.Length > 102400 )
                        throw new System.Exception ( "Thumbnail is too big!" );
                }
                ZalviroHomePage page = new ZalviroHomePage (
                    "__defaultZalviRoCompany",
                    currentUser,
                    (string)row [ "Title" ],
                    (string)row [ "URL" ],
                    (int)row [ "Position" ],
                    (string)row [ "Target" ],
                    (bool)row [ "Display" ],
                    row.IsNull ( "Thumbnail" ) ? null : Convert.ToBase64String((byte[])row [ "Thumbnail" ])
                );
                pages.Add ( page );
            }

            DVHomePage home = new DVHomePage ();

            home.UpdateHomePages ( "__defaultZalviRoCompany", DWState.DVUser.User, pages.ToArray () );
        }

        /// <summary>
        /// Converts client items to table rows and reuses the DataTable overload, so the same size
        /// check applies.
        /// </summary>
        public static void UpdateHomePageItems ( JSHomePageItem [ ] pages )
        {
            DataTable dt = CreateDataTable ();

            int i = 0;

            string user = DWState.DVUser.User;
            foreach (JSHomePageItem obj in pages)
            {
                // Position is the item's index (0, 1, 2…), so array order becomes the saved order.
                // A thumbnail that is not an image data URL becomes null.
                dt.Rows.Add (new object []
                {
                    user,
                    obj.title,
                    obj.link,
                    i++,
                    obj.target,
                    obj.display,
                    GetThumbnailBytes(obj.thumbnail)
                });
            }

            UpdateHomePageItems (dt);
        }

        /// <summary>
        /// Returns Global.ThumbFolder joined with the user name, creating the folder on first use.
        /// </summary>
        private static string GetThumbnailFolder(string user)
        {
            string path = Path.Combine(Global.ThumbFolder, user);
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
        /// <summary>
        /// The bytes are always labelled image/png, whatever format they hold. Rows with no
        /// thumbnail give null.
        /// </summary>
        public static string GetThumbnailUrl(DataRow favorite)
        {
            if (!favorite.IsNull("Thumbnail"))
            {
                return new DataUrl((byte[])favorite["Thumbnail"], "image/png").ToString();
            }
            return null;
        }
        public static byte[] GetThumbnailBytes(string thumbnail)
        {
            DataUrl dataUrl;
             // Empty input, text that is not a data URL and non-image data URLs all return null.
             // The finally disposes the DataUrl on every path, including the early return.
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
        /// An image data URL is decoded and saved as a new PNG in the user's folder. Any other
        /// non-empty string is treated as a local link whose file name and query are joined to that
        /// folder. Empty input and non-image data URLs give null.
        /// </summary>
        public static string GetThumbnailPath(string user, string thumbnail)
        {
            string newThumbnailPath = null;
            if (!string.IsNullOrEmpty(thumbnail))
            {
                DataUrl dataUrl;
                if (DataUrl.TryParseDataUrl(thumbnail, out dataUrl))
                {
                    try
                    {
                        if (dataUrl.IsImage)
                        {
                            // GetRandomFileName returns a name with a dot in it. The dot is
                            // removed, then ".png" is appended.
                            newThumbnailPath = Path.Combine(GetThumbnailFolder(user), Path.GetRandomFileName().Replace(".", "") + ".png");
                            Bitmap bmp = null;
                            try
                            {
                                bmp = dataUrl.GetBitmap();
                            }
                            catch (ArgumentException)
                            {
                                // Bitmap construction throws ArgumentException on bytes that are
                                // not an image. It is rethrown as InvalidDataException.
                                throw new InvalidDataException();
                            }
                            // The save must run before the finally disposes the DataUrl, which
                            // closes the stream the bitmap reads from.
                            bmp.Save(newThumbnailPath, System.Drawing.Imaging.ImageFormat.Png);
                        }
                        else
                        {
                            newThumbnailPath = null;
                        }
                    }
                    finally
                    {
                        dataUrl.Dispose();
                    }
                }
                else
                {
                    // local host location
                    newThumbnailPath = Path.Combine(GetThumbnailFolder(user), DVDocHelper.GetFilenameAndQueryStringFromPath(thumbnail));
                }
            }
            else
            {
                newThumbnailPath = null;
            }
            return newThumbnailPath;
        }

        /// <summary>
        /// Maps a page file name, with no folder and matched case-sensitively, to its category.
        /// Names not listed count as Other.
        /// </summary>
        static Dictionary<string, PageCategory> _pageCategory = new Dictionary<string, PageCategory>()
        {
            // Creation pages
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

            // Parameters & configuration pages
            { "Admin.aspx", PageCategory.Parameter },
            { "HomePages.aspx", PageCategory.Parameter },
            { "Identification.aspx", PageCategory.Parameter },
            { "View.aspx", PageCategory.Parameter },

            // Flow control web pages
            { "EditRSS.aspx", PageCategory.Flow },

            // Task pages
            { "ExportTask.aspx", PageCategory.Task },
            { "GenericTask.aspx", PageCategory.Task },
            { "ImportTasks.aspx", PageCategory.Task },
            { "Planify.aspx", PageCategory.Task },
            { "RunSchedule.ashx", PageCategory.Task },
            { "Schedule.aspx", PageCategory.Task },
            { "Schedules.aspx", PageCategory.Task },
            { "SQLTask.aspx", PageCategory.Task },
            { "Tasks.aspx", PageCategory.Task }
        };

        /// <summary>
        /// Resolves the menu target from the query string. A file item gives its type plus its
        /// escaped extension, and a folder item gives its runtime type name. Anything else,
        /// including any exception thrown during the lookup, gives the generic portal class.
        /// </summary>
        static string GetThumbnailCssClass(DVUser dvUser, NameValueCollection query)
        {
            DVMenu dvMenu = null;
            DVMenuSharedFolderItem shareFolderItem = null;
            DVMenuItem item = null;
            DVMenuItem folderItem = null;
            DVFileItem fileFolderItem = null;
            DVFileItem fileItemSrc = null;
            try
            {
                DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, query, true, ref dvMenu, ref shareFolderItem, ref item, ref fileFolderItem, ref fileItemSrc, ref folderItem);
                if (fileItemSrc != null)
                {
                    // The extension is escaped so it forms a valid class name, e.g. ".pdf" becomes
                    // "zalviro_d_pdf".
                    return " zalviro" + fileItemSrc.Type + " zalviro" + String2HTMLclassname(fileItemSrc.Extension);
                }
                else if (folderItem != null)
                {
                    return " zalviro" + folderItem.GetType().Name;
                }

            }
            catch
            {
            }
            return " zalviroWebPortalLink";
        }

        /// <summary>
        /// Replaces characters that cannot appear in a class name. For example, "a/b.c" becomes
        /// "a_sl_b_d_c", and null becomes "_null_".
        /// </summary>
        private static string String2HTMLclassname(string s)
        {
            if (s == null) 
                return "_null_";

            return s.Replace(".", "_d_").Replace("/", "_sl_");
        }

        /// <summary>
        /// Only MenuExeItem pages need the query string, which is parsed and handed to the menu
        /// lookup. Every other category maps directly to a fixed class.
        /// </summary>
        static string GetThumbnailCssClass(DVUser dvUser, string path, string query)
        {
            if (string.IsNullOrEmpty(path))
            {
                return " zalviroUnknownLink";
            }
            // For example, "/DVWeb/Tasks.aspx" gives "Tasks.aspx", which maps to Task and "
            // zalviroTaskLink".
            string filename = Path.GetFileName(path);
            PageCategory category = PageCategory.Other;
            if (_pageCategory.ContainsKey(filename))
            {
                category = _pageCategory[filename];
            }
            switch (category)
            {
                case PageCategory.Menu:
                    return " zalviroDVMenu";
                case PageCategory.MenuFolder:
                    return " zalviroDVMenuFolderItem";
                case PageCategory.MenuSharedFolder:
                    return " zalviroDVMenuSharedFolderItem";
                case PageCategory.MenuFileFolder:
                    return " zalviroFolder";
                case PageCategory.MenuWFVFolder:
                    return " zalviroWFVFolder";
                case PageCategory.MenuExeItem:
                    return GetThumbnailCssClass(dvUser, HttpUtility.ParseQueryString(query));
                case PageCategory.Task:
                    return " zalviroTaskLink";
                case PageCategory.Parameter:
                    return " zalviroParameterLink";
                case PageCategory.Creation:
                    return " zalviroCreationLink";
                case PageCategory.Flow:
                    return " zalviroFlowLink";
                default:
                    return " zalviroWebPortalLink";
            }
        }

        public static string GetThumbnailCssClass(DVUser dvUser, DataRow favorite, string host)
        {
            // Each piece starts with a space so the pieces join into a class list. For example, a
            // custom thumbnail linking to another site gives " zalviroCustomThumbnail
            // zalviroExternalLink".
            string thumbnailPath = favorite.IsNull("Thumbnail") ? " zalviroDefaultThumbnail" : " zalviroCustomThumbnail";
            Uri linkUri;
            if (Uri.TryCreate((string)favorite["URL"], UriKind.Absolute, out linkUri))
            {
                if (string.Compare(linkUri.Host, host, true) == 0
                    || string.Compare(linkUri.Host, "localhost", true) == 0
                    || string.Compare(linkUri.Host, "127.0.0.1", true) == 0)
                {
                    return thumbnailPath + GetThumbnailCssClass(dvUser, linkUri.AbsolutePath, linkUri.Query);
                }
                else
                {
                    return thumbnailPath + " zalviroExternalLink";
                }
            }
            return thumbnailPath + " zalviroUnknownLink";
        }

        public static bool IsDuplicate(DVUser dvUser, string title)
        {
            bool bDuplicate = false;
            DVHomePage home = new DVHomePage ();
            // True when a page with this title already exists for the DWState user.
            bDuplicate = home.UserHomePageExists ( "__defaultZalviRoCompany", DWState.DVUser.User, title );

            return bDuplicate;
        }
	}
}
