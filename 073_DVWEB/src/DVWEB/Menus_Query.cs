/*
 * Serves menu queries asynchronously by handing the request to Menus_QueryImpl. In the same begin
 * step, it sends a menu-item access record through DVLeo with a path describing the item reached.
 * Session state is only read by this handler.
 */
using System;
using System.Web;
using ZalviRo.Web;
using System.Diagnostics;
using DVBLL;
using DVBLL_Leo = DVBLL.DVLeo;
using DVBLL_Global = DVBLL.DVBLL_Global;
using System.IO;

namespace DVWEB
{
    public class Menus_Query
        : Menus_QueryImpl, IHttpAsyncHandler, System.Web.SessionState.IReadOnlySessionState
    {
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            Trace.WriteLine("*********** IN Menus_Query::BeginProcessRequest()");

            // The base request is started first; the access record below is sent before its handle
            // is returned.
            IAsyncResult ret = base.BeginProcessRequest(context, cb, extraData);

            string alias = DVQS.GetMenuAlias(context.Request.QueryString);
            string menuItemId = DVQS.GetMenuItemId(context.Request.QueryString);
            string path = DVQS.GetRelativePath(context.Request.QueryString);
            string wardPath;
            var itemType = "QueryResult";
            string name = Path.GetFileName(path);
            // Vision items are described by the type and name taken from the query string: alias
            // "m1", item "7", path "a/b", type description T and name "n" give "/m1/7/a/b/T/n".
            // Other items use the path's last segment as the name and QueryResult as the type.
            if (DVQS.GetType(context.Request.QueryString) == "vision")
            {
                itemType = DVFileItem.GetDescItemType((DVFileItemType) Convert.ToInt32(DVQS.GetItemType(context.Request.QueryString)), true);
                name = DVQS.GetItemName(context.Request.QueryString);
                wardPath = string.Format("/{0}/{1}/{2}/{3}/{4}", alias, menuItemId, path, itemType, name);
            }
            else if (path == null)
            {
                // Without a relative path the record points at the menu item alone, for example
                // "/m1/7".
                wardPath = string.Format("/{0}/{1}", alias, menuItemId);
            }
            else
            {
                wardPath = string.Format("/{0}/{1}/{2}", alias, menuItemId, path);
            }

            DVBLL_Leo.SendLeoMenuItemAccess(new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = alias,
                MenuItemID = menuItemId,
                MenuItemPath = wardPath,
                MenuItemName = name,
                MenuItemType = itemType,
                Url = context.Request.Url.OriginalString,
            });

            return ret;
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            base.EndProcessRequest(result);
        }
    }
}
