/*
 * Handles a menu query request with read-only session access. It passes the work to the inherited
 * begin/end pair, then reports the accessed menu item through DVLeo.SendLeoMenuItemAccess. The
 * reported item path, name and type are rebuilt from the query string, with a separate path layout
 * for vision items.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Diagnostics;
using System.Data.OleDb;
using System.IO;

using DVWEB;
using DVBLL;

namespace DVWEB
{
	public class Menus_Query : Menus_QueryImpl, System.Web.IHttpAsyncHandler, System.Web.SessionState.IReadOnlySessionState
	{
		#region BeginProcessRequest
		new public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
		{
			Trace.WriteLine("*********** IN Menus_Query::BeginProcessRequest()");
			// The base begin call runs first, and its IAsyncResult is returned unchanged so that
			// EndProcessRequest can hand it back to the base.
			IAsyncResult ar = base.BeginProcessRequest(context, cb, extraData);

			string menuId = DVQS.GetMenuAlias(context.Request.QueryString);
			string itemId = DVQS.GetMenuItemId(context.Request.QueryString);
			string relativePath = DVQS.GetRelativePath(context.Request.QueryString);
			string menuItemPath;
			string itemType = "QueryResult";
			// For non-vision requests the name is the last segment of the relative path. It is
			// null when the query has no relative path.
			string itemName = System.IO.Path.GetFileName(relativePath);
			// Vision items take their type and name from the query. The numeric item type is cast
			// to DVFileItemType and turned into its description, giving paths such as
			// "/m/5/a/T/x".
			if (DVQS.GetType(context.Request.QueryString) == "vision") {
				int n = Convert.ToInt32(DVQS.GetItemType(context.Request.QueryString));
				itemType = DVFileItem.GetDescItemType((DVFileItemType)n, true);
				itemName = DVQS.GetItemName(context.Request.QueryString);
				menuItemPath = String.Format("/{0}/{1}/{2}/{3}/{4}", menuId, itemId, relativePath, itemType, itemName);
			} else {
				// Without a relative path the reported path stops at the item id, e.g. "/m/5"
				// instead of "/m/5/a/b".
				if (relativePath == null) {
					menuItemPath = String.Format("/{0}/{1}", menuId, itemId);
				} else {
					menuItemPath = String.Format("/{0}/{1}/{2}", menuId, itemId, relativePath);
				}
			}

			DVLeoItemAccessParam param = new DVLeoItemAccessParam {
				Time = DateTime.Now,
				User = DWState.DVUser.User,
				IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(context.Request),
				CnxID = DWState.LeoCnxID,
				MenuID = menuId,
				MenuItemID = itemId,
				MenuItemPath = menuItemPath,
				MenuItemName = itemName,
				MenuItemType = itemType,
				Url = context.Request.Url.OriginalString
			};
			DVLeo.SendLeoMenuItemAccess(param);
			return ar;
		}
		#endregion

		#region EndProcessRequest
		new public void EndProcessRequest(IAsyncResult result)
		{
			base.EndProcessRequest(result);
		}
		#endregion
	}
}
