// unsing core
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Provider.RENRINO;
using System;
using System.Collections.Generic;
using System.Web;
// using custom
using Wrapper = BelmeZa.Provider;
using ActionsInfraStructure = BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using ZalviRo.MS.OData.Server.Configuration;
using BelmeZa.Global;

namespace BelmeZa.ODataRequestHandler
{
    // based on ProjectOrFileHandler.cs (original namespace was DVBLL.OData.ServiceProxy.RequestHandler)
    public class Class1 : HandlerBase, IHandler
    {
        public Class1(HttpContext context, Uri originalUrl, Uri url, string nameSpace, string pathForODataUriParser, string menuPath, string menuDescription, int menuItemId, ZalviRo.Secure.ProdData.UserAndGroups userAndGroups)
            :  base( originalUrl, url, nameSpace, pathForODataUriParser )
        {
            try
            {
                // These assignments precede UpdateSharedFolderPath because that method reads
                // _userAndGroups, MenuDescription and MenuItemId.
                _userAndGroups = (ZalviRo.Secure.ProdData.UserAndGroups)userAndGroups.Clone();
                MenuPath = menuPath;
                MenuDescription = menuDescription;
                MenuItemId = menuItemId;

                UpdateSharedFolderPath();
            }
            catch (Exception)
            {
                // _leoXmlEventReporter is set by its field initializer, which runs before this
                // body, so it is usable here. The id segment of menuPath is swapped for the menu
                // item name: with id 12 and name "Reports", "/Menu/12/Proj.wfv" becomes
                // "/Menu/Reports/Proj.wfv". If the failure came before the name was set, it is
                // replaced by an empty segment, giving "/Menu//Proj.wfv".
                _leoXmlEventReporter.Start(userAndGroups.GetUserWithoutDomain(), context.Request.UserHostAddress, context.Request.UserAgent, originalUrl.ToString(), "<unknown>", "<unknown>", menuPath.Replace("/" + menuItemId.ToString() + "/", "/" + _menuItemName + "/"), 1, ZalviRo.LEO.D7LOGSeverity.SI_INFORMATION, "OData Request");
                // Start and Stop are paired here so the reported event is closed with warning
                // severity before the exception propagates.
                _leoXmlEventReporter.Stop(ZalviRo.LEO.D7LOGSeverity.SI_WARNING);
                throw;
            }
        }


        public void ProcessRequest(HttpContext context)
        {
            // The request's scheme, host and port are combined with the path computed for the
            // OData URI parser. The query string is carried along here and dropped again in test1.
            UriBuilder builder = new UriBuilder(_url.Scheme, _url.Host, _url.Port, _pathForODataUriParser, _url.Query); // path separator is defined in pathHlp
            Uri serviceRootUrl = builder.Uri;

            var serviceRootUrl2 = serviceRootUrl;
            test1(context, serviceRootUrl2);
        }

        private void test1(HttpContext context, Uri serviceRootUrl)
        {
            var actions = new List<Actions.IAction>();
            var entities_info = new List<IEntityTypeInfo>();

            {
                // The metadata provider is given exactly one entity type, named "RENRINO DEMO",
                // with an empty field list.
                IEntityTypeInfo typeInfo = new EntityTypeInfo()
                {
                    Name = "RENRINO DEMO",
                    Fields = new List<IFieldInfo>(),
                    Associations = null,
                    CreationTimeUTC = null,
                    EntityFlags = 0,
                    CachingBehavior = null
                };
                entities_info.Add(typeInfo);
            }

            var metadata_provider = new ActionsInfraStructure.MetadataProvider(this.NameSpace, entities_info);

            UriBuilder builder = new UriBuilder(serviceRootUrl.Scheme, serviceRootUrl.Host, serviceRootUrl.Port, serviceRootUrl.LocalPath);
            Uri serviceRootUrl2 = builder.Uri;

            actions.Add(new Actions.SendServiceDocument(serviceRootUrl2.ToString(), NameSpace, metadata_provider));
            // ExecuteActions runs the send action and disposes it afterwards, also when sending
            // fails.
            ExecuteActions(context, actions);
        }

        private void UpdateSharedFolderPath()
        {
            // Without a menu description and a nonzero menu item id there is no shared folder to
            // look up, so both derived values are set to null.
            if (MenuDescription != null && MenuItemId != 0)
            {
                var menu = new ZalviRo.Secure.ProdData.Menus.Menus(_userAndGroups);
                ZalviRo.Secure.ProdData.Menus.Menu.MenuItemInfo menuItemInfo;
                SECHLPSXLib.ID7MenuSharedFolderItemData sharedFolderDesc = SharedFolderRENRINOProjectQueryHandler.GetSharedFolderItemData(out menuItemInfo, _userAndGroups, MenuDescription, MenuItemId);
                // References such as %NAME% in the stored physical path are replaced by the
                // current values of those environment variables.
                _sharedFolderPath = Environment.ExpandEnvironmentVariables(sharedFolderDesc.PhysicalPath);
                _menuItemName = menuItemInfo.Text;
            }
            else
            {
                _sharedFolderPath = null;
                _menuItemName = null;
            }
        }

        private ZalviRo.Secure.ProdData.UserAndGroups _userAndGroups;
        private string _sharedFolderPath;
        private string _menuItemName;
        private BelmeZa.Leo.IODataLeoXmlEventReporter _leoXmlEventReporter = new BelmeZa.Leo.ODataLeoXmlEventReporter();
    }
}
