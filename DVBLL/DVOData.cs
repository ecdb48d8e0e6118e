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
    }
}
