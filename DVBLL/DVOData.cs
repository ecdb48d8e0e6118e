using System.Web;
using DVBLL.OData;
using ZalviRo.SechlpSX.OData;

namespace DVBLL
{
    /// <summary>
    /// A project saved into a shared folder is published to the OData database (061's schema tools).
    /// </summary>
    public static class DVOData
    {
        public static string UpdateCnDODataDatabase(DVUser dvUser, string pwd, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFileItem)
        {
            return new D7ODataSchemaTools().UpdateODataDatabase(dvUser.User, dvUser.Groups, pwd, (int)dvUser.AuthMode,
                dvMenuSharedFolderItem.Menu.Alias, dvMenuSharedFolderItem.Id, dvFileItem.RelPath);
        }

        /// <summary>The OData link of a query of the project (.wfv) dvFileItem, on the host the client asked.</summary>
        public static ODataInfo GetWFVItemODataInfos(HttpContext context, DVUser dvUser, string pwd, DVMenuSharedFolderItem dvMenuSharedFolderItem, DVFileItem dvFileItem, D7VEMMenuItemType itemType, string itemName)
        {
            var uri = ZalviRo.ZalviroUri.GetUriToUseToBuildSchemeUserPasswordHostAndPort(context.Request);
            return new ODataInfo(new D7ODataSchemaTools().GetRENRINOProjectItemODataInfo(dvUser.User, dvUser.Groups, pwd, (int)dvUser.AuthMode,
                dvMenuSharedFolderItem.Menu.Alias, dvMenuSharedFolderItem.Id, dvFileItem.RelPath, (int)itemType, itemName, uri.Scheme, uri.Host, uri.Port));
        }
    }
}
