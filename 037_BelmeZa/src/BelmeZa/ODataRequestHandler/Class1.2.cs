/*
 * Serves an OData request for a menu item. The constructor keeps a clone of the user and groups,
 * stores the menu data and resolves the item's shared folder path and name; if that setup fails,
 * it reports an error event and rethrows. ProcessRequest rebuilds the service root URL from the
 * request URL and the parser path. test1 then sends a service document for a single fixed,
 * fieldless entity type through the base class's ExecuteActions.
 */
using System;
using ZalviRo.MS.OData.Metadata;
using SampleModel;
using System.Web;
using BelmeZa.ODataRequestHandler.Actions;
using System.Collections.Generic;
using ZalviRo.Secure.ProdData;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using SECHLPSXLib;
using ZalviRo.MS.OData.Metadata.Interface;
using ZalviRo.MS.OData.Metadata.Interface.Symbols;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Core;
using ZalviRo.Secure.ProdData.Menus;
using ZalviRo.LEO;
using ZalviRo.Configuration;
using ZalviRo.Secure.ProdData.Menus.Menu;
using ZalviRo.MS.OData.Data.Providers.RENRINO;
using ZalviRo.MS.OData.Data.Serialization;
using ZalviRo.RENRINO.Vem.Client;
using ZalviRo.RENRINO.Output.Common;
using ZalviRo.Core.Client.Utils;
using Newtonsoft.Json.Linq;
using BelmeZa.Leo;

namespace BelmeZa.ODataRequestHandler
{
  public class Class1 : HandlerBase, IHandler
  {
    /// <summary>
    /// User and groups
    /// </summary>
    private UserAndGroups _userAndGroups;

    private string _sharedFolderPath;
    /// <summary>
    /// Object used to generate LEO XML events
    /// </summary>
    IODataLeoXmlEventReporter _leoXmlEventReporter = new ODataLeoXmlEventReporter();
    private string _menuItemName;

    public Class1(HttpContext context, Uri originalUrl, Uri url, string nameSpace, string pathForODataUriParser, string menuPath, string menuDescription, int menuItemId, UserAndGroups userAndGroups)
      : base(originalUrl, url, nameSpace, pathForODataUriParser)
    {
      try
      {
        _userAndGroups = (UserAndGroups)userAndGroups.Clone();
        MenuPath = menuPath;

        MenuDescription = menuDescription;
        MenuItemId = menuItemId;

        // Runs last, after MenuDescription and MenuItemId are set, because it reads both.
        UpdateSharedFolderPath();
      }
      catch (Exception)
      {
        // Reports the failed setup as an error event, with "<unknown>" for the two unresolved
        // values, then closes it with normal severity before the original exception is rethrown.
        _leoXmlEventReporter.Start(userAndGroups.GetUserWithoutDomain(),
                                  context.Request.UserHostAddress,
                                  context.Request.UserAgent,
                                  originalUrl.ToString(),
                                  "<unknown>",
                                  "<unknown>",
                                  menuPath.Replace("/" + menuItemId.ToString() + "/", "/" + _menuItemName + "/"),
                                  1,
                                  D7LOGSeverity.eSELDLOGSEV_ERROR,
                                  "OData Request");

        _leoXmlEventReporter.Stop(D7LOGSeverity.eSELDLOGSEV_NORMAL);
        throw;
      }
    }

    public void ProcessRequest(HttpContext context)
    {
      UriBuilder builder = new UriBuilder(_url.Scheme, _url.Host, _url.Port, _pathForODataUriParser, _url.Query);
      Uri serviceRootUrl = builder.Uri;
      test1(context, serviceRootUrl);
    }

    private void test1(HttpContext context, Uri serviceRootUrl)
    {
      List<IAction> actions = new List<IAction>();

      List<IEntityTypeInfo> entitiesTypeInfo = new List<IEntityTypeInfo>();
      // The metadata comes from this one hard-coded entity type with an empty field list and no
      // associations or caching behavior.
      IEntityTypeInfo entityTypeInfo = new EntityTypeInfo()
      {
        Name = "RENRINO DEMO",
        Fields = new List<IFieldInfo>(),
        Associations = null,
        CachingBehavior = null,
        CreationTimeUTC = null,
        EntityFlags = 0,
      };

      entitiesTypeInfo.Add(entityTypeInfo);

      IMetadataProvider metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);

      UriBuilder builder =
        new UriBuilder(serviceRootUrl.Scheme, serviceRootUrl.Host, serviceRootUrl.Port, serviceRootUrl.LocalPath);
      var serviceRoot = builder.Uri;

      actions.Add(new SendServiceDocument(serviceRoot.ToString(), NameSpace, metadataProvider));

      // ExecuteActions runs the list in order and disposes every action afterwards, even on
      // failure.
      ExecuteActions(context, actions);
    }

    /// <summary>
    /// Updates _sharedFolderPath depending on the MenuDescription and MenuItemId properties value
    /// </summary>
    private void UpdateSharedFolderPath()
    {
      // A lookup needs both a non-null description and a non-zero id; otherwise path and name are
      // cleared to null.
      if (MenuDescription != null && MenuItemId != 0)
      {
        Menus menus = new Menus(_userAndGroups);

        Menu.MenuItemInfo menuItemInfo;

        var item = SharedFolderRENRINOProjectQueryHandler.GetSharedFolderItemData(out menuItemInfo,
                                                                              _userAndGroups,
                                                                              MenuDescription,
                                                                              MenuItemId);

        // Environment variable references in the stored physical path are expanded, so
        // "%TEMP%\share" becomes the current value of TEMP followed by "\share".
        _sharedFolderPath = System.Environment.ExpandEnvironmentVariables(item.PhysicalPath);
        _menuItemName = menuItemInfo.Text;
      }
      else
      {
        _sharedFolderPath = null;
        _menuItemName = null;
      }
    }
  }
}
