/*
 * Serves OData requests for one item of a project held in a shared folder that is configured as a
 * menu item. It resolves the folder from the user's menu and parses the request path against an
 * EDM model. It then answers with the service document, $metadata, or entity data in Atom or JSON.
 * Each answer is built as an ordered list of IAction objects (export, cache store,
 * pending-execution signal, send) that ExecuteActions runs. Data comes from the global entity
 * cache when present, otherwise from an ExportToXmlData export, and identical concurrent requests
 * share one export through the static _pendingExecutions table. Filtering and ordering wrap the
 * row provider, and navigation feeds values from the parent's first row into the child export's
 * parameters.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.IO;
using PROJECTLib;
using ZalviRo.LEO;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using BelmeZa.ODataRequestHandler.Actions;
using ZalviRo.Web.Protocol.OData.Metadata;
using Microsoft.Data.OData.Metadata;
using Microsoft.Data.Edm;
using Newtonsoft.Json;
using ZalviRo.MS.OData.Metadata;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using System.Collections.Specialized;
using System.Collections.Generic;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;
using ZalviRo.Secure.ProdData.Menus;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using ZalviRo.MS.OData.Data.Caching;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData;
using BelmeZa.Leo;
using ZalviRo.RENRINO.Vem.Client;
using ZalviRo.Secure.ProdData;
using DVBLL.Security;
using SECHLPSXLib;

namespace BelmeZa.ODataRequestHandler
{
    /// <summary>
    /// A Handler for $metadata and services documents.
    /// </summary> 
    public class SharedFolderRENRINOProjectQueryHandler : HandlerBase, IHandler
    {
        /// <summary>
        /// Result of Clone() on the caller's UserAndGroups. It supplies the user for the logs, the
        /// menu lookup, the export, the cache keys and the pending-execution keys.
        /// </summary>
        private UserAndGroups _userAndGroups;
        /// <summary>
        /// Physical root of the shared folder, with environment variables already expanded.
        /// ProcessRequest combines it with ProjectRelativePath to get the project path.
        /// </summary>
        private string _sharedFolderPath;
        /// <summary>
        /// Per-handler event reporter. Each Start is paired with exactly one Stop: ERROR severity
        /// on success and DATAMACHINE severity when an exception escapes.
        /// </summary>
        IODataLeoXmlEventReporter _leoXmlEventReporter = new ODataLeoXmlEventReporter();
        /// <summary>
        /// Display text of the menu item. It replaces the numeric item id inside MenuPath in logged
        /// paths.
        /// </summary>
        private string _menuItemName;
        /// <summary>
        /// When set, AcceptsJson declines JSON for requests that give no explicit $format.
        /// </summary>
        internal static bool DisableJson { get; set; }

        /// <summary>
        /// Path of the project relative to the shared folder root. It is combined with
        /// _sharedFolderPath on each request.
        /// </summary>
        public string ProjectRelativePath { get; set; }
        /// <summary>
        /// Kind of project item. It is passed unchanged to every ExportToXmlData created here.
        /// </summary>
        public d7projectItemType ItemType { get; set; }
        /// <summary>
        /// Entity name the handler serves. It is encoded for the EDM model and decoded for the
        /// export, and it is used as the cache and pending-execution key.
        /// </summary>
        public string ItemName { get; set; }
        /// <summary>
        /// Copies the menu data into the base, then resolves the shared folder.
        /// UpdateSharedFolderPath reads MenuDescription and MenuItemId, so those assignments must
        /// come first. If anything fails, a single error event is logged with "&lt;unknown&gt;"
        /// project and item, and the exception is rethrown.
        /// </summary>
        public SharedFolderRENRINOProjectQueryHandler(HttpContext context, Uri originalUrl, Uri url, string nameSpace, string pathForODataUriParser, string menuPath, string menuDescription, int menuItemId, UserAndGroups userAndGroups)
            : base(originalUrl, url, nameSpace, pathForODataUriParser)
        {
            try
            {
                this._userAndGroups = (UserAndGroups)userAndGroups.Clone();
                base.MenuPath = menuPath;
                base.MenuDescription = menuDescription;
                base.MenuItemId = menuItemId;
                this.UpdateSharedFolderPath();
            }
            catch (Exception)
            {
                // The menu path is logged with the item id swapped for its name, e.g. "/m/12/x"
                // with id 12 and name "Reports" becomes "/m/Reports/x". If the failure happened
                // before _menuItemName was set, the id is replaced by an empty segment.
                this._leoXmlEventReporter.Start(userAndGroups.GetUserWithoutDomain(), context.Request.UserHostAddress, context.Request.UserAgent, originalUrl.ToString(),
                    "<unknown>", "<unknown>", menuPath.Replace("/" + menuItemId.ToString() + "/", "/" + _menuItemName + "/"), 1, D7LOGSeverity.D7LOG_SEVERITY_ERROR, "OData Request");
                _leoXmlEventReporter.Stop(D7LOGSeverity.D7LOG_SEVERITY_DATAMACHINE);
                throw;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Options such as a refresh request must be read before GetActionsToGetData consults
            // RefreshAsked.
            UpdateZalviRoOptions(context);
            // The key check ignores case, so "$EXPAND" is rejected too. Navigation is only
            // reachable through path segments.
            if (context.Request.QueryString.AllKeys.Contains("$expand", StringComparer.InvariantCultureIgnoreCase))
            {
                throw new Exception("$expand is not supported.");
            }
            //
            // The actual data will not be read until needed!! 
            var dummyEntityInfo = EntityTypeInfo.GenerateFake(EntityTypeInfo.EncodeName(ItemName) ?? "__dummy__");
            //
            // if no data, send baisc metadata that allows replying the service documents
            //
            var model = Model.FromEntityTypeInfo(NameSpace, dummyEntityInfo);
            // The fallback model lets the parser accept the path even when no schema for the
            // namespace is cached yet.
            model.SerializeSchema();
            //
            // Adjust the URL to get rid of the directory of the handler
            var url = new UriBuilder(_url.Scheme, _url.Host, _url.Port, _pathForODataUriParser, _url.Query).Uri;
            // Stays null unless the cached schema contains ItemName. ManageSegments receives it as
            // its model argument.
            Model lastModel = null;
            IList<IEntityTypeInfo> entitiesTypeInfo = null;
            try
            {
                // Any failure here is swallowed below, leaving the fake model in place and
                // entitiesTypeInfo possibly null.
                entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace); // may throw exception  
                //
                // if there is data for this entity, use it
                if (entitiesTypeInfo.ToArray().FindEntityTypeInfo(ItemName, false) != null)
                {
                    lastModel = Model.FromEntitiesTypeInfo(NameSpace, entitiesTypeInfo);
                    model = lastModel;
                }
            }
            catch (Exception)
            {
            }

            // The EDM model is either the full cached schema or the single fake entity, depending
            // on the lookup above.
            EdmModel edmModel = model.EdmModel;

            ODataPath odp = new ODataUriParser(edmModel, url).ParsePath(_url); // ODataUriParser relative url works fine tough
            //
            // For now, we support only one level
            var firstSegment = odp.FirstSegment;
            // Every branch below works on this absolute project path.
            string projectPath = Path.Combine(_sharedFolderPath, this.ProjectRelativePath);
            try
            {
                // Start is called before dispatch so that the Stop in either the success path or
                // the catch always has a matching Start.
                this._leoXmlEventReporter.Start(_userAndGroups.GetUserWithoutDomain(), context.Request.UserHostAddress, context.Request.UserAgent, this._originalUrl.ToString(),
                    projectPath, this.ItemName, MenuPath.Replace("/" + MenuItemId.ToString() + "/", "/" + _menuItemName + "/"), 1, D7LOGSeverity.D7LOG_SEVERITY_ERROR, "OData Request");

                // An empty path means the request was for the service root.
                if (firstSegment == null)
                {
                    // service root
                    this.ManageServiceRoot(url, odp, projectPath, context);
                }
                else if (firstSegment is MetadataSegment)
                {
                    this.ManageMetadataSegment(url, odp, projectPath, context);
                }
                else // something in the path
                {
                    // Entity sets, keys and navigation properties are all handled in
                    // ManageSegments. Other segment types throw there.
                    this.ManageSegments(url, odp, projectPath, ItemName, context, lastModel, entitiesTypeInfo);
                }
                _leoXmlEventReporter.Stop(D7LOGSeverity.D7LOG_SEVERITY_ERROR);
            }
            catch (Exception)
            {
                // Logs the failure at a different severity and lets the exception reach the
                // caller.
                _leoXmlEventReporter.Stop(D7LOGSeverity.D7LOG_SEVERITY_DATAMACHINE);
                throw;
            }
        }

        /// <summary>
        /// Sends the service document. When no schema is cached, an ExportToXmlData is queued ahead
        /// of the send and acts as the metadata provider. The export must run first because
        /// SendServiceDocument reads metadata from it. It is created with no extra parameters and a
        /// fixed entity name, "Customer".
        /// </summary>
        private void ManageServiceRoot(Uri serviceRootUrl, ODataPath odp, string projectPath, HttpContext context)
        {
            List<IAction> actions = new List<IAction>();
            var entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace);
            IMetadataProvider metadataProvider;
            if (entitiesTypeInfo == null)
            {
                var exportHlp = new ExportToXmlData(HttpContext.Current.User.Identity.PrepareForImpersonation(), NameSpace, _userAndGroups, projectPath, ItemType, "Customer", CachingBehavior.DefaultCachingBehavior, EntityFlags.None, null);
                actions.Add(exportHlp);
                metadataProvider = exportHlp;
            }
            else
            {
                metadataProvider = new MetadataProvider(this.NameSpace, entitiesTypeInfo);
            }
            // Rebuilding from LocalPath drops the query string, so the service document's base URL
            // has no $format or other options.
            var serviceRootUrl2 = new UriBuilder(serviceRootUrl.Scheme, serviceRootUrl.Host, serviceRootUrl.Port, serviceRootUrl.LocalPath).Uri;
            actions.Add(new SendServiceDocument(serviceRootUrl2.ToString(), NameSpace, metadataProvider));
            this.ExecuteActions(context, actions);
        }

        // return actions and rowsProvider being built from the action list
        private IList<IAction> GetActionsToGetData(Uri serviceRootUrl, ODataPath odp, string projectPath, string itemName, HttpContext context, NameValueCollection extraParameters,
            out IRowsProviderProvider rowsProviderProvider, out IMetadataProvider metadataProvider,
            Model model, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            HttpRequest request = context.Request;
            List<IAction> actions = new List<IAction>();
            ICachingBehavior cachingBehavior = null;
            EntityFlags entityFlags = EntityFlags.None;
            // Caching behavior and entity flags come from the cached entity description when one
            // exists. Otherwise the defaults below are used.
            if (entitiesTypeInfo != null)
            {
                var eti = entitiesTypeInfo.FindEntityTypeInfo(itemName, true);
                if (eti != null)
                {
                    cachingBehavior = eti.CachingBehavior;
                    entityFlags = eti.EntityFlags;
                }
            }
            if (cachingBehavior == null)
            {
                cachingBehavior = CachingBehavior.DefaultCachingBehavior;
            }
            var exportHlp = new ExportToXmlData(HttpContext.Current.User.Identity.PrepareForImpersonation(), NameSpace, this._userAndGroups, projectPath, this.ItemType, EntityTypeInfo.DecodeName(itemName), cachingBehavior, entityFlags, extraParameters);
            try
            {
                // Prepare runs before the cache lookup because the lookup key is built from
                // exportHlp.ParameterNames.
                exportHlp.Prepare(context);
                //
                // See if we already have the data
                //
                IRowsProvider rows = this._zalviroOptions.RefreshAsked() ? null
                    : Global.GlobalData.DataCache.GetEntityData(this._userAndGroups.User, NameSpace, itemName,
                        new EntityParametersValues(exportHlp.ParameterNames, new ODataRequestHandler.Actions.InfraStructure.ParameterValueProvider(request, extraParameters)));
                // On a cache hit the export is disposed unused. When no schema is cached, metadata
                // is derived from the cached rows' own fields.
                if (rows != null) // already in memory, we do not need to go to the 
                {
                    //
                    // We have the metadata
                    exportHlp.Dispose();
                    exportHlp = null;

                    rowsProviderProvider = new RowsProviderProvider(rows);
                    if (entitiesTypeInfo == null)
                    {
                        EntityTypeInfo eti = new EntityTypeInfo(itemName, rows.Fields);
                        metadataProvider = new MetadataProvider(NameSpace, new EntityTypeInfo[] { eti });
                    }
                    else
                    {
                        metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                    }
                }
                else
                {
                    // The key for sharing an export uses the parameter values the export will
                    // actually use, so two requests share one export only when user, project path,
                    // item and these values all match.
                    EntityParametersValues consolidatedParameters = new
                        EntityParametersValues(exportHlp.ExportHlp.VemData.ParameterNames,
                                               exportHlp.ExportHlp.VemData.ParameterValueProvider);
                    consolidatedParameters.ToString();
                    bool ptdeSharedPendingExecutionsValue = false;
                    PendingExecutionsValue pendingExecutionsValue = null;
                    // The table is static and shared by all handler instances, so the lookup and
                    // the creation must happen under the same lock. This ensures exactly one
                    // request becomes the executor for a given key.
                    lock (_pendingExecutions)
                    {
                        var pendingExecutionsKey = new PendingExecutionsKey(this._userAndGroups.User, projectPath, itemName,
                            consolidatedParameters);
                        pendingExecutionsValue = _pendingExecutions.Lookup(pendingExecutionsKey);
                        if (pendingExecutionsValue != null)
                        {
                            ptdeSharedPendingExecutionsValue = true;
                        }
                        else
                        {
                            pendingExecutionsValue = _pendingExecutions.GetOrCreatePendingExecutionsValue(pendingExecutionsKey);
                        }
                    }
                    rowsProviderProvider = null;
                    metadataProvider = null;
                    //
                    // if no data, would be nice to send basic metadata 
                    // after getting the data, we will see if we have to send nevertheless    

                    bool cacheDataOfntidad = true;
                    // A later request blocks until the first request signals FinishedEvent. It
                    // then rethrows that request's exception or rereads the cache. If the cache is
                    // still empty, for example because the entity is not cached, this request runs
                    // its own export below.
                    if (ptdeSharedPendingExecutionsValue)
                    {
                        pendingExecutionsValue.FinishedEvent.WaitOne();
                        if (pendingExecutionsValue.Ex != null)
                        {
                            throw pendingExecutionsValue.Ex;
                        }
                        rows = Global.GlobalData.DataCache.GetEntityData(this._userAndGroups.User, NameSpace, itemName,
                                new EntityParametersValues(exportHlp.ParameterNames, new ODataRequestHandler.Actions.InfraStructure.ParameterValueProvider(request, extraParameters)));
                        if (rows != null)
                        {
                            cacheDataOfntidad = false;
                            //
                            // We have the metadata
                            exportHlp.Dispose();
                            exportHlp = null;
                            rowsProviderProvider = new RowsProviderProvider(rows);
                            if (entitiesTypeInfo == null)
                            {
                                EntityTypeInfo eti = new EntityTypeInfo(itemName, rows.Fields);
                                metadataProvider = new MetadataProvider(NameSpace, new EntityTypeInfo[] { eti });
                            }
                            else
                            {
                                metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                            }
                        }
                    }
                    // The export is both the metadata provider and the rows provider, so both
                    // become readable only after the export action has executed.
                    if (cacheDataOfntidad)
                    {
                        exportHlp.PendingExecutionsValue = pendingExecutionsValue;
                        //
                        // enviar primero request de extracción de 
                        actions.Add(exportHlp);
                        metadataProvider = exportHlp;
                        rowsProviderProvider = exportHlp;
                        // StoreExportedXmlData is queued after the export and before the signal.
                        // Waiting requests reread the cache as soon as they are signalled, so the
                        // data must already be stored by then.
                        if (cachingBehavior.ShouldCache(new EntityRequestInfo()))
                        {
                            var storeAction = new StoreExportedXmlData(exportHlp);
                            actions.Add(storeAction);
                        };
                    }
                    // Queued last in every cache-miss path, so waiters are released only after the
                    // export and any store have run.
                    var setPendingExecutionsValueAction = new SetPendingExecutionsValueEvent(pendingExecutionsValue);
                    actions.Add(setPendingExecutionsValueAction);
                }
            }
            catch (Exception)
            {
                // Disposes the actions built so far and the export, if it was not already
                // disposed, before rethrowing. Callers therefore receive no actions from a failed
                // call.
                foreach (var action in actions)
                {
                    action.Dispose();
                }
                if (exportHlp != null)
                {
                    exportHlp.Dispose();
                    exportHlp = null;
                }
                throw;
            }
            return actions;
        }

        /// <summary>
        /// Wraps the raw rows in a provider that applies the OData $filter expression for itemName.
        /// </summary>
        private IRowsProvider2Provider ManageFilter(HttpContext context, String filterStr, IRowsProviderProvider
            rowsProviderProvider, IMetadataProvider metadataProvider, string itemName)
        {
            // now create the new rows provider with <structure data (ie, fields, probably FieldInfos), raw, filter>
            return new FilterManagerAndRowsProvider2Provider(context, rowsProviderProvider, metadataProvider, itemName, filterStr);
        }

        /// <summary>
        /// And here we also sort, as appropiate, maybe filtering before
        /// </summary>
        /// <param name="orderByStr"></param>
        /// <param name="rowsProvider2Provider"></param>
        /// <param name="metadataProvider"></param>
        /// <returns></returns>
        private IRowsProvider2Provider ManageOrderBy(string orderByStr, IRowsProvider2Provider rowsProvider2Provider, IMetadataProvider metadataProvider, string itemName)
        {
            // Wraps whatever provider it is given, so when a filter exists the sort applies to the
            // filtered rows.
            return new OrderByManagerAndRowsProvider2Provider(rowsProvider2Provider, metadataProvider, itemName, orderByStr);
        }

        /// <summary>
        /// Always returns an IRowsProvider2Provider. A filter wrapper or a plain adapter comes
        /// first, and an order-by wrapper is added on top only when $orderby is present.
        /// </summary>
        private IRowsProvider2Provider ManageFilterAndOrderBy(HttpContext context, IRowsProviderProvider originalRowsProviderProvider, IMetadataProvider metadataProvider, string itemName)
        {
            // First, see it we have a filterstring
            var request = context.Request;
            //
            var filterStr = this.GetFilter(request);
            IRowsProvider2Provider filteredrpp = null;
            if (filterStr != null)
            {
                filteredrpp = this.ManageFilter(context, filterStr, originalRowsProviderProvider, metadataProvider, itemName);
            }
            else
            {
                // if we dont have one, rows2provider provider = rowsprovider as rows2sprovider
                filteredrpp = new RowsProvider2ProviderWithRowsProviderProvider(originalRowsProviderProvider);
            }

            // now order by, if asked
            var orderBy = this.GetOrderby(request);
            if (orderBy != null)
            {
                return this.ManageOrderBy(orderBy, filteredrpp, metadataProvider, itemName);
            }
            else
            {
                return filteredrpp;
            }
        }

        /// <summary>
        /// Returns a hard-coded association only for the Sales/Salesman pair, in either direction,
        /// with one relation between "SAL" and "Sal". Any other pair gives null.
        /// </summary>
        private Association MockGetAssociation(string sourceItemName, string targetItemName)
        {
            Association association = null;
            if (sourceItemName == "Sales" && targetItemName == "Salesman")
            {
                association = new Association { SourceEntity = sourceItemName, TargetEntity = targetItemName, Multiplicity = Multiplicity.OneToOne };
                association.Relations.Add(new Relation { SourceKey = "SAL", TargetKey = "Sal" });
            }
            else if (sourceItemName == "Salesman" && targetItemName == "Sales")
            {
                association = new Association { SourceEntity = sourceItemName, TargetEntity = targetItemName, Multiplicity = Multiplicity.OneToOne };
                association.Relations.Add(new Relation { SourceKey = "Sal", TargetKey = "SAL" });
            }
            return association;
        }

        /// <summary>
        /// Walks the parsed path segments one by one and builds the actions for the last entity
        /// reached. An entity set, optionally followed by a key, loads itemName. Each navigation
        /// property runs the pending actions, takes the parent's first row and loads the target
        /// entity with parameters taken from that row. Only the final filtered and ordered provider
        /// is sent.
        /// </summary>
        private void ManageSegments(Uri serviceRootUrl, ODataPath odp, string projectPath, string itemName, HttpContext context, Model model, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            HttpRequest request = context.Request;
            List<IAction> actions = new List<IAction>();
            // Atom is chosen only when $format is not Csv and JSON is not accepted. Every other
            // case, including Csv, goes to SendJsonData.
            bool wantsAtom = !this.WantsCSV(context.Request) && !this.AcceptsJson(context.Request);
            IRowsProviderProvider rowsProviderProvider;
            IMetadataProvider metadataProvider;
            IRowsProvider2Provider rowsProvider2Provider;
            //
            int i = 0;
            var e = odp.GetEnumerator();
            var ok = true;
            var shouldContinue = e.MoveNext();
            //
            var associatedEntityprojectPath = projectPath;
            rowsProviderProvider = null;
            metadataProvider = null;
            rowsProvider2Provider = null;
            // Names the entity finally being sent. It starts as itemName and becomes the target of
            // each navigation followed.
            var inRelationshipCaller = itemName;
            var singleValue = false;
            try
            {
            while (shouldContinue)
            {
                // ok is reset on each pass. It is cleared only when the segment after an entity
                // set was peeked but is not a key, so that segment is handled on the next pass
                // instead of being skipped.
                ok = true;
                ODataPathSegment odSegment = e.Current;
                i++;
                if (odSegment is EntitySetSegment)
                {
                    var tmpParams = new NameValueCollection();
                    // Peeks one segment ahead. For "Set(5)/Nav" the key segment is consumed here,
                    // and the loop's own MoveNext then moves on to Nav.
                    shouldContinue = e.MoveNext(); // K we will have keys? 
                    if (shouldContinue)
                    {
                        var another = e.Current;
                        if (!(another is KeySegment))
                        {
                            ok = false;
                        }
                        else
                        {
                            // ok here we receive the keys
                            var keySegment = another as KeySegment;
                            foreach (var key in keySegment.Keys)
                            {
                                // Each key becomes a parameter named by Keys.BuildP_ODATA_KEY and
                                // valued with the key's string form. The export uses these
                                // parameters to return the single matching entity.
                                tmpParams[Keys.BuildP_ODATA_KEY(key.Key)] = key.Value.ToString();
                            }
                            singleValue = true;
                        }
                    }
                    // Data is loaded for itemName whatever name the entity set segment carries.
                    actions.AddRange(this.GetActionsToGetData(serviceRootUrl, odp, associatedEntityprojectPath, itemName, context, tmpParams, out rowsProviderProvider, out metadataProvider, model, entitiesTypeInfo));
                    rowsProvider2Provider = this.ManageFilterAndOrderBy(context, rowsProviderProvider, metadataProvider, itemName);
                }
                else if (odSegment is NavigationPropertySegment)
                {
                    NavigationPropertySegment navigationPropertySegment = odSegment as NavigationPropertySegment;
                    IEdmEntityType eet; // a nivel de edm
                    // nivel de API de metadatos ZalviRo
                    if (navigationPropertySegment.EdmType is IEdmCollectionType)
                    {
                        // A collection-valued navigation yields many rows (singleValue false). A
                        // single-valued one yields one entity (singleValue true). This choice
                        // later decides between key and foreign-key parameter names.
                        var hlp = (navigationPropertySegment.EdmType as IEdmCollectionType).ElementType as IEdmEntityTypeReference;
                        if (hlp == null)
                        {
                            throw new NotSupportedException("Unsupported navigation: reference found in IEdmCollectionType of type [" + hlp.GetType().FullName + "] is not supported.");
                        }
                        eet = hlp.Definition as IEdmEntityType;
                        if (eet == null)
                        {
                            throw new NotSupportedException("Unsupported navigation: IEdmCollectionType.IEdmEntityTypeReference.Definition of type is not an IEdmEntityType.");
                        }
                        singleValue = false;
                    }
                    else
                    {
                        // so it is a single entity
                        eet = navigationPropertySegment.EdmType as IEdmEntityType;
                        singleValue = true;
                    }
                    if (eet == null)
                    {
                        throw new NotSupportedException("Unsupported navigation: navigationSegment.EdmType is not an IEdmEntityType nor an EdmCollectionType.");
                    }
                    var targetItemName = EntityTypeInfo.DecodeName(eet.Name);
                    inRelationshipCaller = targetItemName;
                    var navigationProperty = navigationPropertySegment.NavigationProperty; // already found?, and its name, sort of unique identifier here
                    //
                    // OK. So, somehow we have to get to the association for this navigation property. 
                    var navigationName = navigationProperty.Name;
                    // Source and target descriptions come from the cached schema. The association
                    // is found by the navigation property's name among the source's associations.
                    var sourceEntityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(itemName, true);
                    var targetEntityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(targetItemName, true);
                    var sourceFieldsIndex = sourceEntityTypeInfo.GetFieldsIndex();
                    Association association = sourceEntityTypeInfo.Associations
                        .Where(data => data.Key == navigationName).Select(data => data.Value)
                        .FirstOrDefault();
                    if (association == null)
                    {
                        throw new Exception("Association not found.");
                    }
                    else
                    {
                        // Maps each relation's source key to its target key. For a relation SAL to
                        // Sal, looking up "SAL" gives "Sal".
                        var relationDictionary = association.Relations.Select(data => new { SourceKey = data.SourceKey, TargetKey = data.TargetKey }).ToDictionary(t => t.SourceKey, t => t.TargetKey);
                        StringBuilder sb = new StringBuilder();
                        // When the rows come from a not-yet-run export (an IAction), all queued
                        // actions run now so the parent rows exist. The list is then cleared
                        // because those actions must not run again in ExecuteActions.
                        if (rowsProviderProvider is IAction)
                        {
                            foreach (var action in actions)
                            {
                                action.Execute(context);
                            }
                        }
                        actions.Clear();
                        //
                        // once we have the foreignkeys we can properly invoke the export xml type, and go into this if.
                        // now ... navigate
                        // assume single relation for now

                        // extract first row from rows2provider
                        var row = rowsProvider2Provider.GetRowsProvider().AsEnumerable().Select(data => data).FirstOrDefault();
                        if (row == null)
                        {
                            // we have no rows, then send an empty result
                            metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                            // With no parent row, an empty row set shaped like the target entity
                            // is sent. No export runs for the target.
                            rowsProviderProvider = new RowsProviderProvider(new NullRowsProvider(targetEntityTypeInfo.Fields.ToArray()));
                        }
                        else
                        {
                            // OK, we have the parent row, parent row data
                            // so need to recalculate uri params and construct new action + new rowsProviderProvider (and metadata rwprvrprv)
                            // for the child projects
                            NameValueCollection tmpParams = new NameValueCollection();
                            foreach (var ss in association.Relations)
                            {
                                // we need to construct the uri parameters for this fk values, fk fields, and source field names used
                                // in this association/relation
                                string fieldNameInRow = relationDictionary[ss.SourceKey];
                                int fieldIndexInRow = sourceFieldsIndex[ss.SourceKey];
                                var paramNameApi = singleValue
                                    ? Keys.BuildP_ODATA_KEY(fieldNameInRow)
                                    : Keys.BuildP_ODATA_FKEY(fieldNameInRow);
                                var v = row[fieldIndexInRow].ToString();
                                tmpParams[paramNameApi] = v; // convert to string when adding
                            }
                            actions.AddRange(
                                    this.GetActionsToGetData(serviceRootUrl, odp, associatedEntityprojectPath, targetItemName, context, tmpParams, out rowsProviderProvider, out metadataProvider, model, entitiesTypeInfo) // we have data only if exportHlp is null
                                    );
                            // The target's rows are filtered and ordered under the target's name,
                            // replacing the parent's provider.
                            rowsProvider2Provider = this.ManageFilterAndOrderBy(context, rowsProviderProvider, metadataProvider, targetItemName);
                        }
                    }
                }
                else
                {
                    throw new NotSupportedException("Unsupported segment type [" + odSegment.GetType().FullName + "]");
                }
                if (ok)
                {
                    shouldContinue = e.MoveNext();
                }
            }
            IAction action2;
            if (wantsAtom)
            {
                // $skip and $top are applied by the send action on top of the filtered and ordered
                // provider.
                action2 = new SendAtomData(serviceRootUrl, rowsProvider2Provider, metadataProvider, inRelationshipCaller) { Skip = this.GetSkip(request), Top = this.GetTop(request) };
            }
            else
            {
                // JSON output also carries the $callback value and whether a single entity or a
                // collection is being returned.
                action2 = new SendJsonData(serviceRootUrl, rowsProvider2Provider, metadataProvider, inRelationshipCaller, request.QueryString["$callback"]) { Skip = this.GetSkip(request), Top = this.GetTop(request), SingleValue = singleValue };
            }
            actions.Add(action2);
            }
            catch (Exception)
            {
                // Release any requests waiting on executions this request registered.
                foreach (var pendingAction in actions.OfType<SetPendingExecutionsValueEvent>())
                {
                    // Only SetPendingExecutionsValueEvent actions are run here.
                    pendingAction.Execute(context);
                }
                throw;
            }
            // Runs outside the try, so failures during execution do not pass through the catch
            // above.
            this.ExecuteActions(context, actions);
        }

        /// <summary>
        /// Single entity set variant with no keys and no navigation. It loads itemName with no
        /// extra parameters, applies optional filter and order-by, and queues an Atom or JSON send.
        /// The JSON send does not set SingleValue.
        /// </summary>
        private void ManageEntitySegment(Uri serviceRootUrl, ODataPath odp, string projectPath, string itemName, HttpContext context, Model model, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            HttpRequest request = context.Request;
            List<IAction> actions = new List<IAction>();
            bool wantsAtom = !this.WantsCSV(context.Request) && !this.AcceptsJson(context.Request);
            IRowsProviderProvider rowsProviderProvider;
            IMetadataProvider metadataProvider;
            actions.AddRange(this.GetActionsToGetData(serviceRootUrl, odp, projectPath, itemName, context, null, out rowsProviderProvider, out metadataProvider, model, entitiesTypeInfo));
            // construct
            // filter if present
            var filterStr = this.GetFilter(request);
            IRowsProvider2Provider rowsProvider2Provider = null;
            if (filterStr != null)
            {
                rowsProvider2Provider = this.ManageFilter(context, filterStr, rowsProviderProvider, metadataProvider, itemName);
            }
            else
            {
                rowsProvider2Provider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider);
            }
            // order if present
            var orderBy = this.GetOrderby(request);
            IRowsProvider2Provider rowsProvider2ProviderBis = null;
            if (orderBy != null)
            {
                rowsProvider2ProviderBis = this.ManageOrderBy(orderBy, rowsProvider2Provider, metadataProvider, itemName);
            }
            else
            {
                rowsProvider2ProviderBis = rowsProvider2Provider;
            }
            if (wantsAtom)
            {
                // rows2provider based, already filtered and ordered
                var sendAtomAction = new SendAtomData(serviceRootUrl, rowsProvider2ProviderBis, metadataProvider,
                itemName)
                { Skip = this.GetSkip(request), Top = this.GetTop(request) };
                actions.Add(sendAtomAction);
            }
            else
            {
                actions.Add(new SendJsonData(serviceRootUrl, rowsProvider2ProviderBis, metadataProvider,
                itemName, request.QueryString["$callback"])
                { Skip = this.GetSkip(request), Top = this.GetTop(request) });
            }
            this.ExecuteActions(context, actions);
        }

        /// <summary>
        /// Sends the XML $metadata document from the cached schema. Unlike the service root, it
        /// runs no export when no schema is cached, so the request fails until one exists.
        /// </summary>
        private void ManageMetadataSegment(Uri serviceRootUrl, ODataPath odp, string projectPath, HttpContext context)
        {
            List<IAction> actions = new List<IAction>();
            var entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace);
            if (entitiesTypeInfo == null)
            {
                throw new Exception("no metadata available at this time.");
            }
            var metadataProvider = new MetadataProvider(this.NameSpace, entitiesTypeInfo);
            actions.Add(new SendXmlMetadata(this.NameSpace, metadataProvider));
            this.ExecuteActions(context, actions);
        }

        /// <summary>
        /// The comparison ignores case. A missing $format compares unequal to "Csv" and gives
        /// false.
        /// </summary>
        private bool WantsCSV(HttpRequest request)
        {
            string format = request.QueryString["$format"];
            return String.Compare(format, "Csv", true) == 0;
        }

        /// <summary>
        /// Decides in priority order: an explicit $format of Json or Atom wins, then the
        /// DisableJson switch, then the Accept header.
        /// </summary>
        private bool AcceptsJson(HttpRequest request)
        {
            string format = request.QueryString["$format"];
            if (String.Compare(format, "Json", true) == 0)
            {
                return true;
            }
            if (String.Compare(format, "Atom", true) == 0)
            {
                return false;
            }
            // Json can be disabled, for tests for example
            if (DisableJson)
            {
                return false;
            }

            // define if we have accept types whatsoever.
            if (request.AcceptTypes == null)
            {
                return false;
            }

            var match = request.AcceptTypes.Where(data => data.StartsWith("application/json", StringComparison.InvariantCultureIgnoreCase) || data.StartsWith("*/*")).FirstOrDefault();
            return match != null;
        }

        /// <summary>
        /// Resolves the configured menu item and stores its expanded physical path and display
        /// text. For example, "%ROOT%\share" becomes the folder named by that environment variable.
        /// The constructor's catch uses _menuItemName, so it is set last.
        /// </summary>
        private void UpdateSharedFolderPath()
        {
            Menus menus = new Menus(this._userAndGroups);
            Menu.MenuItemInfo menuItem;
            var sharedFolderItemData = GetSharedFolderItemData(out menuItem, this._userAndGroups, this.MenuDescription, this.MenuItemId);
            this._sharedFolderPath = Environment.ExpandEnvironmentVariables(sharedFolderItemData.PhysicalPath);
            _menuItemName = menuItem.Text;
        }

        /// <summary>
        /// Finds the menu item by menu description and item id for the given user, and returns its
        /// shared folder data. It throws with the item id and menu description in the message when
        /// the item is not a shared folder.
        /// </summary>
        internal static ID7MenuSharedFolderItemData GetSharedFolderItemData(out Menu.MenuItemInfo item, UserAndGroups userAndGroups, string menuDescription, int menuItemId)
        {
            Menus menus = new Menus(userAndGroups);
            item = menus.FindMenuItem(menuDescription, menuItemId);
            //
            ID7MenuSharedFolderItemData sharedFolderItemData = item.Interface as ID7MenuSharedFolderItemData;
            if (sharedFolderItemData == null)
            {
                throw new Exception("Menu Item [" + menuItemId + "] in menu [" + menuDescription + "] is not a shared folder, and a shared folder was expected.");
            }
            return sharedFolderItemData;
        }

        /// <summary>
        /// Process-wide table of exports in progress, keyed by user, project path, item and
        /// parameter values. It is shared by all requests and is accessed only under a lock on
        /// itself.
        /// </summary>
        static PendingExecutions _pendingExecutions = new PendingExecutions();
    }
}
