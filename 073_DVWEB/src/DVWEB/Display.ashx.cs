/*
 * Handles display requests asynchronously. BeginProcessRequest passes the current user and query
 * string to DWAsyncProcess to start the work or wait on it. It then sends an access record
 * describing the requested menu item, and EndProcessRequest hands the completed result back to
 * DWAsyncProcess.Display. Session state is read-only here.
 */
using System;
using System.Web;

namespace DVWEB
{
    public class Menus_Display : IHttpAsyncHandler, System.Web.SessionState.IRequiresSessionState, System.Web.SessionState.IReadOnlySessionState
    {
        #region IHttpHandler Membres

        /// <summary>
        /// Left empty because ASP.NET calls BeginProcessRequest and EndProcessRequest for an
        /// IHttpAsyncHandler instead of this method.
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
        }

        public bool IsReusable
        {
            get { return false; }
        }

        #endregion

        #region IHttpAsyncHandler Membres

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            DVBLL.DVUser vDVUser = DWState.DVUser;
            var vQueryString = context.Request.QueryString;
            // The async work is started before the access record is built, so logging does not
            // delay it. This result object is the one returned at the end.
            var vAsyncResult = DWAsyncProcess.BeginOrWait(context, cb, vDVUser, vQueryString, DWAsyncProcessMode.Display, extraData);

            String vMenuAlias = DVBLL.DVQS.GetMenuAlias(context.Request.QueryString);
            String vMenuItemId = DVBLL.DVQS.GetMenuItemId(context.Request.QueryString);

            // Builds the item path in three forms. The default is "/alias/id". With a relative
            // path it is "/alias/id/relpath". For type "vision" it is
            // "/alias/id/relpath/typedesc/itemname". For example, alias "m1", id "5" and relative
            // path "a/b.txt" give "/m1/5/a/b.txt" with name "b.txt".
            String vMenuItemPath = String.Format("/{0}/{1}", vMenuAlias, vMenuItemId);
            String vMenuItemName = null;
            String vRelativePath = DVBLL.DVQS.GetRelativePath(context.Request.QueryString);
            if (vRelativePath != null)
                vMenuItemName = System.IO.Path.GetFileName(vRelativePath);

            var vType = DVBLL.DVQS.GetType(context.Request.QueryString);
            if (vType == "vision")
            {
                Int32 vIntItemType = Convert.ToInt32(DVBLL.DVQS.GetItemType(context.Request.QueryString));
                DVBLL.DVFileItemType vItemType = (DVBLL.DVFileItemType)vIntItemType;
                String vItemTypeDesc = DVBLL.DVFileItem.GetDescItemType(vItemType, true);

                // For vision items, the name comes from the query string and not from the
                // file-name part of the relative path.
                vMenuItemName = DVBLL.DVQS.GetItemName(context.Request.QueryString);
                vMenuItemPath = String.Format("/{0}/{1}/{2}/{3}/{4}", vMenuAlias, vMenuItemId, vRelativePath, vItemTypeDesc, vMenuItemName);
            }
            else if (vRelativePath != null)
            {
                vMenuItemPath = String.Format("/{0}/{1}/{2}", vMenuAlias, vMenuItemId, vRelativePath);
            }

            DVBLL.DVLeoItemAccessParam vLeoItemAccessParam = new DVBLL.DVLeoItemAccessParam();
            vLeoItemAccessParam.Time = DateTime.Now;
            vLeoItemAccessParam.User = DWState.DVUser.User;
            vLeoItemAccessParam.IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(context.Request);
            vLeoItemAccessParam.CnxID = DWState.LeoCnxID;
            vLeoItemAccessParam.MenuID = vMenuAlias;
            vLeoItemAccessParam.MenuItemID = vMenuItemId;
            vLeoItemAccessParam.MenuItemPath = vMenuItemPath;
            vLeoItemAccessParam.MenuItemName = vMenuItemName;
            vLeoItemAccessParam.MenuItemType = "DisplayResult";
            vLeoItemAccessParam.Url = context.Request.Url.OriginalString;

            DVBLL.DVLeo.SendLeoMenuItemAccess(vLeoItemAccessParam);

            return vAsyncResult;
        }
        public void EndProcessRequest(IAsyncResult result)
        {
            DWAsyncProcess.Display(result);
        }

        #endregion
    }
}
