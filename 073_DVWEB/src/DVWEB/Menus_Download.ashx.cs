/*
 * Serves a menu download as an asynchronous handler that can read the session but not write it.
 * BeginProcessRequest starts or joins the download through DWAsyncProcess in Download mode. It
 * then builds an access record for the requested item, sends it through DVLeo, and returns the
 * async result. EndProcessRequest passes that same result to DWAsyncProcess.Download to finish the
 * request. The synchronous ProcessRequest is empty, so all the work is done by the Begin/End pair.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.IO;
using System.Collections.Specialized;
using DVBLL;

namespace DVWEB
{
    /// <summary>
    /// IReadOnlySessionState lets the handler read DWState values without taking the exclusive
    /// session lock that a writable session would need.
    /// </summary>
    public class Menus_Download : IHttpAsyncHandler, IReadOnlySessionState
    {
        #region synchronous ProcessRequest methods
        // override System.Web.IHttpHandler void ProcessRequest(HttpContext context)
        public void ProcessRequest(HttpContext context)
        {
        }

        // override System.Web.IHttpHandler Boolean IsReusable
        public bool IsReusable { get { return false; } }
        #endregion

        #region asynchronous BeginProcessRequest/EndProcessRequest methods


        // override System.Web.IHttpAsyncHandler IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, Object extraData)
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, Object extraData)
        {
            DVUser CurrentUser = DWState.DVUser;
            NameValueCollection QueryString = context.Request.QueryString;
            // The download is started or joined before the access record is built, so the record
            // is sent after the work is queued. ASP.NET later hands the returned object to
            // EndProcessRequest.
            DVAsyncResult asyncResult = DWAsyncProcess.BeginOrWait(context, cb, CurrentUser, QueryString, DWAsyncProcessMode.Download, extraData);

            // Get information for leo
            string MenuId = DVQS.GetMenuAlias(context.Request.QueryString);
            string MenuItemId = DVQS.GetMenuItemId(context.Request.QueryString);
            // Default path holds only menu and item, e.g. menu "m1" and item "7" give "/m1/7". It
            // stays this way when a format is given but the type is not "vision" and there is no
            // relative path.
            string MenuItemPath = string.Format("/{0}/{1}", MenuId, MenuItemId);
            string MenuItemType = "DownloadResult";
            string MenuItemName = null;

            // A format in the query string marks a file download result. Without one the access is
            // recorded as "BuilderLink" and the item name stays null.
            if (DVQS.GetFormat(context.Request.QueryString) != null)
            {
                string relativePath = DVQS.GetRelativePath(context.Request.QueryString);
                MenuItemName = Path.GetFileName(relativePath);

                if (DVQS.GetType(context.Request.QueryString) == "vision")
                {
                    // The query string item type is cast to DVFileItemType so that its description
                    // can become a path segment.
                    int ItemType = System.Convert.ToInt32(DVQS.GetItemType(context.Request.QueryString));
                    string VisionType = DVFileItem.GetDescItemType((DVFileItemType)ItemType, true);

                    MenuItemName = DVQS.GetItemName(context.Request.QueryString);
                    // For vision items the name comes from the query string instead of the
                    // relative path's file name. The path grows to menu/item/relative path/type
                    // description/name.
                    MenuItemPath = string.Format("/{0}/{1}/{2}/{3}/{4}", MenuId, MenuItemId, relativePath, VisionType, MenuItemName);
                }
                else if (relativePath != null)
                {
                    MenuItemPath = string.Format("/{0}/{1}/{2}", MenuId, MenuItemId, relativePath);
                }
            }
            else
            {
                MenuItemType = "BuilderLink";
            }
            // Send Leo access Document
            var LeoAccess = new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = MenuId,
                MenuItemID = MenuItemId,
                MenuItemPath = MenuItemPath,
                MenuItemName = MenuItemName,
                MenuItemType = MenuItemType,
                Url = context.Request.Url.OriginalString,

            };
            DVLeo.SendLeoMenuItemAccess(LeoAccess);

            // end leo

            return asyncResult;
        }
        // override System.Web.IHttpAsyncHandler void EndProcessRequest(IAsyncResult result)
        public void EndProcessRequest(IAsyncResult result)
        {
            // Completion is delegated to DWAsyncProcess.Download, using the same result object
            // that BeginProcessRequest returned.
            DWAsyncProcess.Download(result);
        }
        #endregion
    }
}
