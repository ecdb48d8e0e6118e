/*
 * Serves a menu item's download request with the same async flow as the display handler, but in
 * Download mode. BeginProcessRequest starts or joins the work via DWAsyncProcess.BeginOrWait,
 * sends an access record through DVLeo.SendLeoMenuItemAccess, and returns the async result.
 * EndProcessRequest passes that result to DWAsyncProcess.Download. The access record classifies
 * the request as DownloadResult when a format is given and as BuilderLink otherwise.
 */
using System;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using ggo;
using ggo.Html;
using ggo.Http;
using ggo.Web.Localization;
using ggo.Web.UI;
using ggo.Web.UI.Html;
using ggo.Web.UI.Localization;
using ggo.FileSystem;
using ggo.Win32;
using ggo.Collections.Generic;
using DVBLL;
using DVWEB;
using DVWEB.ResourceProvider;
using System.Collections.Specialized;

namespace DVWEB
{
    public class Menus_Download : IHttpAsyncHandler, System.Web.SessionState.IReadOnlySessionState, System.Web.SessionState.IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
        }

        public bool IsReusable
        {
            get { return false; }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, Object extraData)
        {
            DVUser dvuser = DWState.DVUser;
            NameValueCollection qs = context.Request.QueryString as NameValueCollection;

            DVBLL.DVAsyncResult ar = DWAsyncProcess.BeginOrWait(context, cb, dvuser, qs, DWAsyncProcessMode.Download, extraData);

             // LEO Access
            string menuIdAlias = DVBLL.DVQS.GetMenuAlias(context.Request.QueryString);
            string menuItemID = DVBLL.DVQS.GetMenuItemId(context.Request.QueryString);
            string itemMenuPath = string.Format("/{0}/{1}", menuIdAlias, menuItemID);
            string itemMenuType = "DownloadResult";
            // The name stays null in the BuilderLink case, where no relative path is read.
            string itemMenuName = null;

            // The relative path and item name are read only when the query has a format. Without
            // one, the type becomes BuilderLink and the path stays /alias/itemId. With a format, a
            // vision type gets /alias/itemId/relpath/description/itemName, and any other non-null
            // relpath gets /alias/itemId/relpath.
            if (DVBLL.DVQS.GetFormat(context.Request.QueryString) != null)
            {
                string relpath = DVBLL.DVQS.GetRelativePath(context.Request.QueryString);
                itemMenuName = Path.GetFileName(relpath);

                if (DVBLL.DVQS.GetType(context.Request.QueryString) == "vision")
                {
                    // Convert.ToInt32 gives 0 for a null item type and throws FormatException for
                    // non-numeric text.
                    string strSubRequest = DVBLL.DVFileItem.GetDescItemType((DVFileItemType)Convert.ToInt32(DVQS.GetItemType(context.Request.QueryString)), true);
                    itemMenuName = DVQS.GetItemName(context.Request.QueryString);
                    itemMenuPath = string.Format("/{0}/{1}/{2}/{3}/{4}", menuIdAlias, menuItemID, relpath, strSubRequest, itemMenuName);
                }
                else if (relpath != null)
                    itemMenuPath = string.Format("/{0}/{1}/{2}", menuIdAlias, menuItemID, relpath);
            }
            else
                itemMenuType = "BuilderLink";
                

            // Time is the local DateTime.Now, and IP comes from the reverse proxy helper rather
            // than directly from the request.
            DVBLL.DVLeo.SendLeoMenuItemAccess(new DVBLL.DVLeoItemAccessParam()
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = menuIdAlias,
                    MenuItemID = menuItemID,
                    MenuItemPath = itemMenuPath,
                    MenuItemName = itemMenuName,
                    MenuItemType = itemMenuType,
                    Url = context.Request.Url.OriginalString
                }
                );

            return ar;
        }

        //------------------------------------------------------------------
        public void EndProcessRequest(IAsyncResult result)
        {
            DWAsyncProcess.Download(result);
        }

    }
}
