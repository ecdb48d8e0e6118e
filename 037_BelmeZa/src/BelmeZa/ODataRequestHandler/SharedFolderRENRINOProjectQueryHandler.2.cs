/*
 * Serves one OData request over an entity exported from a project that sits inside a
 * menu-configured shared folder. The constructor resolves the folder's physical path.
 * ProcessRequest builds an EDM model and parses the URL, then sends the request to the
 * service-root, metadata or entity/navigation handler, wrapping the work in a start/stop event
 * report. Each handler builds an ordered list of actions and runs them through ExecuteActions.
 * Entity data comes either from the data cache or from an export action. A static
 * pending-executions registry makes concurrent requests with the same key wait for one export
 * instead of each running its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using Microsoft.Data.OData.Query;
using Microsoft.Data.OData.Query.SemanticAst;
using Microsoft.Data.Edm;
using Microsoft.Data.OData;
using System.IO;
using System.Security.Principal;
using DVBLL.Security;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.OrmCache;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;
using BelmeZa.ODataRequestHandler.Actions;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure;
using BelmeZa.ODataRequestHandler.Actions.InfraStructure.PendingExecutions;
using ZalviRo.MS.OData.Server.Configuration;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Web;
using BelmeZa.Leo;

namespace BelmeZa.ODataRequestHandler
{
    /// <summary>
    /// Per-request handler: the menu and user data given to the constructor stay fixed, and
    /// ProjectRelativePath, ItemType and ItemName must be set before ProcessRequest runs.
    /// </summary>
    public class SharedFolderRENRINOProjectQueryHandler : HandlerBase, IHandler
    {
        /// <summary>
        /// Private clone of the caller's user and groups, used for menu lookups, cache keys,
        /// pending-execution keys and exports.
        /// </summary>
        private ZalviRo.Secure.ProdData.UserAndGroups _userAndGroups;
        /// <summary>
        /// Physical folder with environment variables already expanded, and the root for
        /// ProjectRelativePath.
        /// </summary>
        private string _sharedFolderPath;
        /// <summary>
        /// Display text of the menu item. It replaces the numeric item id inside the menu path
        /// written to the event report.
        /// </summary>
        private string _menuItemName;

        /// <summary>
        /// Process-wide switch: when true, responses use Atom unless the request explicitly asks
        /// for $format=Json.
        /// </summary>
        internal static bool DisableJson { get; set; }

        public string ProjectRelativePath { get; set; }

        public PROJECTLib.d7projectItemType ItemType { get; set; }

        /// <summary>
        /// Entity name used to look up schemas, cache entries and pending executions. It is encoded
        /// for the placeholder model and decoded for the export.
        /// </summary>
        public string ItemName { get; set; }

        /// <summary>
        /// Each Start call is paired with exactly one Stop, whose severity records success or
        /// failure.
        /// </summary>
        private IODataLeoXmlEventReporter _leoXmlEventReporter = new ODataLeoXmlEventReporter();

        /// <summary>
        /// Clones the user data and resolves the shared folder right away, so a bad menu item fails
        /// at construction rather than mid-request.
        /// </summary>
        public SharedFolderRENRINOProjectQueryHandler(HttpContext context, Uri originalUrl, Uri url, string nameSpace, string pathForODataUriParser, string menuPath, string menuDescription, int menuItemId, ZalviRo.Secure.ProdData.UserAndGroups userAndGroups)
            :
            base(originalUrl, url, nameSpace, pathForODataUriParser)
        {
            try
            {
                _userAndGroups = (ZalviRo.Secure.ProdData.UserAndGroups)userAndGroups.Clone();
                MenuPath = menuPath;
                MenuDescription = menuDescription;
                MenuItemId = menuItemId;
                // Must run after MenuDescription and MenuItemId are assigned, because it reads
                // both.
                UpdateSharedFolderPath(); // If there is an error will be known now, and not after executing the query.
            }
            catch (Exception)
            {
                // A failure before the folder is known is still reported, with "<unknown>" project
                // and item. If _menuItemName is still null, the concatenation treats it as empty,
                // so "/m/12/x" with id 12 becomes "/m//x".
                _leoXmlEventReporter.Start(
                    userAndGroups.GetUserWithoutDomain(),
                    context.Request.UserHostAddress,
                    context.Request.UserAgent,
                    originalUrl.ToString(),
                    "<unknown>",
                    "<unknown>",
                    menuPath.Replace("/" + menuItemId.ToString() + "/", "/" + _menuItemName + "/"),
                    1,
                    ZalviRo.LEO.D7LOGSeverity.D7LOG_INFO,
                    "OData Request");
                _leoXmlEventReporter.Stop(ZalviRo.LEO.D7LOGSeverity.D7LOG_ERR);
                // Rethrows with the original stack after the error severity has been logged.
                throw;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // Called before any option below is consulted.
            UpdateZalviRoOptions(context);

            // The key comparison ignores case, so "$EXPAND" or "$Expand" is rejected the same way.
            if (context.Request.QueryString.AllKeys.Contains("$expand", StringComparer.InvariantCultureIgnoreCase))
            {
                throw new Exception("$expand is not supported.");
            }

            // Placeholder model holding one fake entity named after the encoded item, or
            // "__dummy__" when encoding gives null. It lets the URI parser work even when no
            // schema is loaded.
            EntityTypeInfo entityInfoForModel = EntityTypeInfo.GenerateFake(EntityTypeInfo.EncodeName(ItemName) ?? "__dummy__");
            Model model = Model.FromEntityTypeInfo(NameSpace, entityInfoForModel);
            model.SerializeSchema();

            // Service root keeps the scheme, host and port of the request URL but uses the parser
            // path and the request's query string.
            UriBuilder ub = new UriBuilder(_url.Scheme, _url.Host, _url.Port, _pathForODataUriParser, _url.Query);
            Uri serviceRootUri = ub.Uri;
            IList<IEntityTypeInfo> entitiesTypeInfo = null;
            try
            {
                // When the loaded schemas contain the requested item, the full namespace model
                // replaces the placeholder, so the parser can resolve every entity and navigation
                // the schemas define.
                entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace);
                if (entitiesTypeInfo.ToArray().FindEntityTypeInfo(ItemName, false) != null)
                {
                    model = Model.FromEntitiesTypeInfo(NameSpace, entitiesTypeInfo);
                }
            }
            catch (Exception) // Model not ready yet.
            {
            }

            ODataUriParser odu = new ODataUriParser(model.EdmModel, serviceRootUri);
            // Parsing against the chosen model decides which segment types (entity set, key,
            // navigation, metadata) the path yields.
            ODataPath odp = odu.ParsePath(_url);

            // A null first segment means the URL addresses the service root itself.
            var first = odp.FirstSegment;
            // Absolute project location combined from the shared folder and the relative path. It
            // is also passed to every handler and used in pending-execution keys.
            string projectPath = Path.Combine(_sharedFolderPath, ProjectRelativePath);
            try
            {
                // The report records user, client address, agent, URL, project, item and the menu
                // path with its id swapped for the item's display text.
                _leoXmlEventReporter.Start(
                    _userAndGroups.GetUserWithoutDomain(),
                    context.Request.UserHostAddress,
                    context.Request.UserAgent,
                    _originalUrl.ToString(),
                    projectPath,
                    ItemName,
                    MenuPath.Replace("/" + MenuItemId.ToString() + "/", "/" + _menuItemName + "/"),
                    1,
                    ZalviRo.LEO.D7LOGSeverity.D7LOG_INFO,
                    "OData Request");

                if (first == null)
                {
                    // ServiceRoot Query
                    ManageServiceRoot(serviceRootUri, odp, projectPath, context);
                }
                else if (first is MetadataSegment)
                {
                    ManageMetadataSegment(serviceRootUri, odp, projectPath, context);
                }
                else
                {
                    // Every path that is neither the root nor $metadata goes here, including
                    // entity sets, keys and navigations.
                    ManageSegments(serviceRootUri, odp, projectPath, ItemName, context, model, entitiesTypeInfo);
                }
                // Success is logged as information and failure as an error, and the exception
                // is rethrown unchanged.
                _leoXmlEventReporter.Stop(ZalviRo.LEO.D7LOGSeverity.D7LOG_INFO);

            }
            catch (Exception)
            {
                _leoXmlEventReporter.Stop(ZalviRo.LEO.D7LOGSeverity.D7LOG_ERR);
                throw;
            }
        }

        /// <summary>
        /// Sends the service document. Its metadata comes from loaded schemas when they exist,
        /// otherwise from an export run as part of the same request.
        /// </summary>
        private void ManageServiceRoot(Uri serviceRootUrl, ODataPath odp, string projectPath, HttpContext context)
        {

            List<IAction> actions = new List<IAction>();
            IList<IEntityTypeInfo> entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace);
            IMetadataProvider metadataProvider = null;
            // No schemas are loaded yet, so an export of the "Customer" item stands in as the
            // metadata source.
            if (entitiesTypeInfo == null)
            {
                // Since we only need to see the fields in order to provide the metadata
                // and it's just one value per table per project, we can retreive the data
                // using the data cache.
                WindowsIdentity user = SecurityHelper.PrepareForImpersonation(HttpContext.Current.User.Identity);

                // We assume it could not be retreived from cache.
                // No results during the export in the BE will raise an exception.
                // We do this because there are several options to set as the caching time so there
                // will be a next query probably soon enough.
                var exportToXmlData = new ExportToXmlData(user, NameSpace, _userAndGroups, projectPath, ItemType, "Customer", ZalviRo.MS.OData.Data.Caching.CachingBehavior.DefaultCachingBehavior, 0, null);
                // The export is queued before the service-document action, so its data exists when
                // that action reads metadata from it.
                actions.Add(exportToXmlData);
                metadataProvider = exportToXmlData;
            }
            else
            {
                metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
            }
            // Rebuilds the root from scheme, host, port and path only, dropping the query string
            // from the advertised URL.
            UriBuilder ub = new UriBuilder(serviceRootUrl.Scheme, serviceRootUrl.Host, serviceRootUrl.Port, serviceRootUrl.LocalPath);
            Uri justServiceRootUri = ub.Uri;
            actions.Add(new SendServiceDocument(justServiceRootUri.ToString(), NameSpace, metadataProvider));

            ExecuteActions(context, actions);
        }

        /// <summary>
        /// Chooses how one entity's rows are obtained and returns the actions that must run, in
        /// order, to obtain them. A cache hit returns no actions and sets both outputs from cached
        /// rows. Otherwise it returns the export, an optional store action and a pending-event
        /// action, and both outputs point at the export. extraParameters carries key or relation
        /// values into the cache key and the export.
        /// </summary>
        private IList<IAction> GetActionsToGetData(
            Uri serviceRootUrl,
            ODataPath odp,
            string projectPath,
            string itemName,
            HttpContext context,
            NameValueCollection extraParameters,
            out IRowsProviderProvider rowsProviderProvider,
            out IMetadataProvider metadataProvider,
            Model model,
            IList<IEntityTypeInfo> entitiesTypeInfo
            )
        {
            HttpRequest request = context.Request;
            List<IAction> actions = new List<IAction>();
            ZalviRo.MS.OData.Data.Caching.ICachingBehavior cachingBehavoir = null;
            // Zero flags, together with the default caching behavior below, apply when the item
            // has no schema entry.
            EntityFlags flags = 0;
            if (entitiesTypeInfo != null)
            {
                // The entity's schema entry supplies its caching behavior and flags.
                IEntityTypeInfo entityTypeInfo = entitiesTypeInfo.FindEntityTypeInfo(itemName, true);
                if (entityTypeInfo != null)
                {
                    cachingBehavoir = entityTypeInfo.CachingBehavior;
                    flags = entityTypeInfo.EntityFlags;
                }
            }
            if (cachingBehavoir == null)
            {
                cachingBehavoir = ZalviRo.MS.OData.Data.Caching.CachingBehavior.DefaultCachingBehavior;
            }

            // Identity prepared for impersonation, which the export runs under.
            WindowsIdentity user = SecurityHelper.PrepareForImpersonation(HttpContext.Current.User.Identity);
            // Created before the cache check because its parameter names form part of the cache
            // key.
            ExportToXmlData exportToXmlData = new ExportToXmlData(user,NameSpace, _userAndGroups, projectPath, ItemType, EntityTypeInfo.DecodeName(itemName), cachingBehavoir, flags, extraParameters);
            try
            {
                // Called before the export's parameter names and helper data are read below.
                exportToXmlData.Prepare(context);
                IRowsProvider rowsProviders = null;
                // A refresh request skips the cache lookup, leaving rowsProviders null so the
                // export path runs.
                if (_zalviroOptions.RefreshAsked())
                {
                    // A refresh was asked
                }
                else
                {
                    // Cache key: user, namespace, item, and parameter values drawn from the
                    // request plus extraParameters.
                    rowsProviders = Global.GlobalData.DataCache.GetEntityData(_userAndGroups.User, NameSpace, itemName, new EntityParametersValues(exportToXmlData.ParameterNames, new ParameterValueProvider(request, extraParameters)));
                }
                if (rowsProviders != null)
                {
                    //data found in cache, we will open all our arms and embrace its flower.
                    exportToXmlData.Dispose();
                    exportToXmlData = null;
                    rowsProviderProvider = new RowsProviderProvider(rowsProviders);
                    // Without schemas, metadata is derived from the fields of the cached rows
                    // alone, as a single entity type.
                    if (entitiesTypeInfo == null)
                    {
                        // at some point there must be (at last) one BuildMetadataModel.Management.MetadataObject in cache... 
                        var entityTypeInfo = new EntityTypeInfo(itemName, rowsProviders.Fields);
                        metadataProvider = new MetadataProvider(NameSpace, new EntityTypeInfo[] { entityTypeInfo });
                    }
                    else
                    {
                        metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                    }
                }
                else
                {
                    // 24th MAY 2013 update: This part seems redundant:
                    // The same we do at IAction exportToXmlData in PrepareForm using exportToXmlData.ExportHlp.VemData.ParameterNames, exportToXmlData.ExportHlp.VemData.ParameterValueProvider
                    // since VemData being null means that exportToXmlData.ExportHlp.VemData was not initialized (same as exportToXmlData.ExportHlp)
                    // and that..... for some reason Cache.Lookup returns null (which would never happen in a working/healthy system where exportToXmlData .ExportHlp.VemData is null 
                    // since it might well be more than just what we check to initialize...)
                    EntityParametersValues key = new EntityParametersValues(exportToXmlData.ExportHlp.VemData.ParameterNames, exportToXmlData.ExportHlp.VemData.ParameterValueProvider);
                    key.ToString();
                    bool isPending = false;
                    PendingExecutionsValue pendingExecutionsValue = null;
                    // The lock makes lookup-or-create atomic, so exactly one request registers a
                    // value per key. If two requests arrive with the same user, project, item and
                    // parameters, the first creates the value and the second finds it and waits.
                    lock (_pendingExecutions)
                    {
                        var pendingExecutionsKey = new PendingExecutionsKey(_userAndGroups.User, projectPath, itemName, key);
                        pendingExecutionsValue = _pendingExecutions.Lookup(pendingExecutionsKey);
                        if (pendingExecutionsValue != null)
                        {
                            isPending = true;
                        }
                        else
                        {
                            pendingExecutionsValue = _pendingExecutions.GetOrCreatePendingExecutionsValue(pendingExecutionsKey);
                        }
                    }
                    // Both outputs start null and stay null only if an exception leaves the
                    // method.
                    rowsProviderProvider = null;
                    metadataProvider = null;
                    bool calculate = true;
                    if (isPending)
                    {
                        // The other thread should setup the cache, so don't do it again, and just pick it and go on.
                        pendingExecutionsValue.FinishedEvent.WaitOne();
                        if (pendingExecutionsValue.Ex != null)
                        {
                            // Surfaces the registering request's failure instead of retrying the
                            // export.
                            throw pendingExecutionsValue.Ex;
                        }
                        else
                        {
                            // Reads the cache again with the same key as before. If the data is
                            // still absent, for example because it was never stored, calculate
                            // stays true and this request runs its own export.
                            rowsProviders = Global.GlobalData.DataCache.GetEntityData(_userAndGroups.User, NameSpace, itemName, new EntityParametersValues(exportToXmlData.ParameterNames, new ParameterValueProvider(request, extraParameters)));

                            if (rowsProviders != null)
                            {
                                calculate = false;
                                //data found in cache, we will open all our arms and embrace its flower.
                                exportToXmlData.Dispose();
                                exportToXmlData = null;
                                rowsProviderProvider = new RowsProviderProvider(rowsProviders);
                                if (entitiesTypeInfo == null)
                                {
                                    // at some point there must be (at last) one BuildMetadataModel.Management.MetadataObject in cache... 
                                    var entityTypeInfo = new EntityTypeInfo(itemName, rowsProviders.Fields);
                                    metadataProvider = new MetadataProvider(NameSpace, new EntityTypeInfo[] { entityTypeInfo });
                                }
                                else
                                {
                                    metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                                }
                            }
                        }
                    }

                    if (calculate)
                    {
                        //
                        // You might have other option here: suppose it could not be retrieved from the cache and:
                        // 1. There were already entitiesTypeInfo in the cachle (which means that at some point at least we know how much of one of those objects was retrieved
                        //    so the question then would be: should we show the same error message retrieving the data?
                        // or
                        // 2. If we give up 1., the other option would be to actually show the entity that we have entitiesTypeInfo but not-so-data.
                        // Alternatively we could even decide not to cache the entitiesTypeInfo info and force a GetData again whenever that EntitlementInfo is required by another query...
                        //
                        exportToXmlData.PendingExecutionsValue = pendingExecutionsValue;
                        actions.Add(exportToXmlData);
                        // On this path the export supplies both the rows and the metadata.
                        rowsProviderProvider = exportToXmlData;
                        metadataProvider = exportToXmlData;
                        ZalviRo.MS.OData.Data.Caching.ICachingBehavior cb = cachingBehavoir;
                        // The store action is queued only when the caching behavior accepts the
                        // request, and after the export so that it stores what was exported.
                        if (cb.ShouldCache(new ZalviRo.MS.OData.Data.Caching.EntityRequestInfo()))
                        {
                            StoreExportedXmlData storeExportedXmlData = new StoreExportedXmlData(exportToXmlData);
                            actions.Add(storeExportedXmlData);
                        }
                    }
                    // Queued last on both the owner and waiter paths, so other requests blocked on
                    // this key are released only after the export and store actions.
                    SetPendingExecutionsValueEvent setPendingExecutionsValueEvent = new SetPendingExecutionsValueEvent(pendingExecutionsValue);
                    actions.Add(setPendingExecutionsValueEvent);
                }
            }
            catch (Exception)
            {
                // Disposes every action created so far, plus the export if it was not yet queued
                // or released, before rethrowing.
                foreach (IAction action in actions)
                {
                    action.Dispose();
                }
                if (exportToXmlData != null)
                {
                    exportToXmlData.Dispose();
                    exportToXmlData = null;
                }
                throw;
            }
            return actions;
        }

        /// <summary>
        /// Wraps the rows with a provider that applies the $filter text, resolving fields through
        /// the metadata provider.
        /// </summary>
        private IRowsProvider2Provider ManageFilter(HttpContext context, string filterStr, IRowsProviderProvider rowsProviderProvider, IMetadataProvider metadataProvider, string itemName)
        {
            return new FilterManagerAndRowsProvider2Provider(context, rowsProviderProvider, metadataProvider, itemName, filterStr);
        }
        /// <summary>
        /// Wraps an already filtered provider with one that applies the $orderby text.
        /// </summary>
        private IRowsProvider2Provider ManageOrderBy(string orderByStr, IRowsProvider2Provider rowsProvider2Provider , IMetadataProvider metadataProvider, string itemName)
        {
            return new OrderByManagerAndRowsProvider2Provider(rowsProvider2Provider, metadataProvider, itemName, orderByStr);
        }

        /// <summary>
        /// Builds the provider chain for one entity: filter first, then ordering over the filtered
        /// rows. With both options the result is OrderBy(Filter(original)). With neither, it is a
        /// plain adapter around the original provider.
        /// </summary>
        private IRowsProvider2Provider ManageFilterAndOrderBy(HttpContext context, IRowsProviderProvider originalRowsProviderProvider, IMetadataProvider metadataProvider, string itemName)
        {
            HttpRequest request = context.Request;
            //
            // (1) Filter
            //
            string filter = GetFilter(request);
            // Without $filter, the adapter still converts the original provider to the
            // IRowsProvider2Provider form the ordering and send actions take.
            IRowsProvider2Provider filteredRowsProvider = null;
            if (filter != null)
            {
                filteredRowsProvider = ManageFilter(context, filter, originalRowsProviderProvider, metadataProvider, itemName);
            }
            else
            {
                filteredRowsProvider = new RowsProvider2ProviderWithRowsProviderProvider(originalRowsProviderProvider);
            }
            //
            // (2) OrderBy
            //
            string orderby = GetOrderby(request);
            IRowsProvider2Provider rowsProviderOrdered = null;

            if (orderby != null)
            {
                rowsProviderOrdered = ManageOrderBy(orderby, filteredRowsProvider, metadataProvider, itemName);
            }
            else
            {
                rowsProviderOrdered = filteredRowsProvider;
            }
            return rowsProviderOrdered;
        }

        private ZalviRo.MS.OData.Metadata.Association MockGetAssociation(string sourceItemName, string targetItemName)
        {
            ZalviRo.MS.OData.Metadata.Association result = null;
            if (sourceItemName == "Sales" && targetItemName == "Salesman")
            {
                result = new ZalviRo.MS.OData.Metadata.Association()
                {
                    SourceEntity=sourceItemName,
                    TargetEntity=targetItemName,
                    Multiplicity= Multiplicity.One
                };
                result.Relations.Add(new ZalviRo.MS.OData.Metadata.Relation()
                {
                    SourceKey = "SAL",
                    TargetKey = "Sal"
                });
            }
            if (sourceItemName == "Salesman" && targetItemName == "Sales")
            {
                result = new ZalviRo.MS.OData.Metadata.Association()
                {
                    SourceEntity = sourceItemName,
                    TargetEntity = targetItemName,
                    Multiplicity = Multiplicity.One
                };
                result.Relations.Add(new ZalviRo.MS.OData.Metadata.Relation()
                {
                    SourceKey = "Sal",
                    TargetKey = "SAL"
                });
            }
            return result;

        }

        /// <summary>
        /// Walks the parsed segments, queues the actions that fetch each entity in turn, and sends
        /// the last entity's rows as Atom or JSON. An entity set may be followed by a key. Each
        /// navigation segment runs the queued actions, reads the first row of the current entity,
        /// and uses the association's key columns to query the target entity.
        /// </summary>
        private void ManageSegments(Uri serviceRootUrl, ODataPath odp, string projectPath,  string itemName, HttpContext context, Model model, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            HttpRequest request = context.Request;

            List<IAction> actions = new List<IAction>();
            bool asXml = !AcceptsJson(context.Request);
            int index = 0;
            IEnumerator<ODataPathSegment> enumerator = odp.GetEnumerator();
            // True when the loop should advance the enumerator at the end of an iteration. It
            // becomes false when the entity-set branch has already advanced onto a segment that
            // the next iteration must process.
            bool asitemName = true;
            // True when the current result is addressed as a single item: after a key segment or a
            // single-valued navigation. It selects key versus foreign-key parameter names and the
            // JSON single-value output.
            bool queryCached = false;
            var queryEnumeratorReturnedHasNext = enumerator.MoveNext();

            IRowsProviderProvider originalRowsProviderProvider = null;
            IRowsProvider2Provider rowsProviderProvider = null;
            IMetadataProvider metadataProvider = null;
            // Entity reached so far. It starts at the requested item and becomes the source for
            // the next navigation and the name used in the response.
            string lastNavigation = itemName;
            try
            {
            while (queryEnumeratorReturnedHasNext)
            {

                asitemName = true; // reset

                ODataPathSegment current = enumerator.Current;

                index += 1;
                if (current is EntitySetSegment)
                {
                    // this is an entity set
                    NameValueCollection extraParameters = new NameValueCollection();
                    // Looks ahead one segment to see whether a key follows the entity set.
                    queryEnumeratorReturnedHasNext = enumerator.MoveNext();
                    if (queryEnumeratorReturnedHasNext)
                    {
                        // if we have a KeySegement, this mustn't be the last segment and it corresponds to a key value pair of different types.
                        var currentKeySegment = enumerator.Current;
                        if (!(currentKeySegment is KeySegment))
                        {
                            // The following segment is not a key, so it is left current for the
                            // next iteration instead of being skipped.
                            asitemName = false;
                        }
                        else
                        {
                            KeySegment keySegment = currentKeySegment as KeySegment;
                            foreach (var keyValue in keySegment.Keys)
                            {
                                // Each key property becomes a parameter. For example,
                                // Customers(ID=5) sets the parameter built from "ID" to "5".
                                extraParameters[Keys.BuildP_ODATA_KEY(keyValue.Key)] = keyValue.Value.ToString();
                            }
                            queryCached = true;
                        }
                    }
                    // The entity set is fetched under itemName, the handler's requested item,
                    // together with any key parameters.
                    actions.AddRange(GetActionsToGetData(serviceRootUrl, odp, projectPath, itemName, context, extraParameters, out originalRowsProviderProvider, out metadataProvider, model, entitiesTypeInfo));

                    rowsProviderProvider = ManageFilterAndOrderBy(context, originalRowsProviderProvider, metadataProvider, itemName);

                }
                else if (current is NavigationPropertySegment)
                {
                    //
                    // However at some point we must verify that we have permissions on that partial navigation.
                    //
                    NavigationPropertySegment navigationPropertySegment = current as NavigationPropertySegment;
                    
                    IEdmEntityType entityType = null;
                    // A collection-valued navigation can match many target rows, so the result is
                    // not treated as a single item.
                    if(current.EdmType is IEdmCollectionType)
                    {
                        var elementType = ((current.EdmType as IEdmCollectionType).ElementType as IEdmEntityTypeReference);
                        if(elementType==null)
                        {
                            throw new NotSupportedException("Unsupported navigation: reference found in IEdmCollectionType of type [" +elementType.GetType().FullName + "] is not supported.");
                        }
                        entityType = elementType.Definition as IEdmEntityType;
                        if (entityType == null)
                        {
                            throw new NotSupportedException("Unsupported navigation: IEdmCollectionType.IEdmEntityTypeReference.Definition of type is not an IEdmEntityType.");
                        }
                        queryCached = false;
                    }
                    else
                    {
                        entityType = current.EdmType as IEdmEntityType;
                        queryCached = true;
                    }
                    if (entityType == null)
                    {
                        throw new NotSupportedException("Unsupported navigation: navigationSegment.EdmType is not an IEdmEntityType nor an EdmCollectionType.");
                    }
                    // Target name comes from the EDM type, decoded back to the item name used for
                    // schemas and exports.
                    string targetItemName = EntityTypeInfo.DecodeName(entityType.Name);
                    string sourceItemName = lastNavigation;
                    lastNavigation = targetItemName;
                    IEdmNavigationProperty navigationProperty = navigationPropertySegment.NavigationProperty;
                    string navigationName = navigationProperty.Name;
                    var sourceInfo = entitiesTypeInfo.FindEntityTypeInfo(sourceItemName,true);
                    var destInfo = entitiesTypeInfo.FindEntityTypeInfo(targetItemName,true);
                    var fieldsIndex = sourceInfo.GetFieldsIndex();
                    // The association is looked up by navigation property name, and the first
                    // match wins.
                    var association=sourceInfo.Associations.Where((data) => { return data.Key == navigationName; }).Select((data) => { return data.Value; }).FirstOrDefault();
                    if(association==null)
                    {
                        throw new Exception("Association not found.");
                    }
                    // Maps each relation's source key to its target key. Two relations with the
                    // same source key make ToDictionary throw.
                    var relationsDictionary=association.Relations.Select((data) => { return new { SourceKey = data.SourceKey, TargetKey = data.TargetKey }; }).ToDictionary(t => t.SourceKey, t => t.TargetKey);

                    // When the current rows come from an export action rather than the cache, all
                    // queued actions run now so the first row can be read.
                    if (originalRowsProviderProvider is IAction)
                    {
                        foreach (IAction action in actions)
                        {
                            action.Execute(context);
                        }
                    }
                    // Clearing keeps actions that have already run from being executed again by
                    // ExecuteActions at the end.
                    actions.Clear();
                    var rows = rowsProviderProvider.GetRowsProvider();

                    // Only the first row drives the next step, so a collection source contributes
                    // only its first item's key values.
                    object[] firstRow = rows.AsEnumerable().Select((data) => { return data; }).FirstOrDefault();
                    // No source row means no key values exist, so the target is answered with an
                    // empty row set built from the target's fields, without querying the back end.
                    if (firstRow == null) // no data to continue the chain, nothing else to be done.
                    {
                        metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                        var rp = new NullRowsProvider(destInfo.Fields.ToArray()); // we will not go to the BE because there is no data to drive the subsecuent queries.
                        originalRowsProviderProvider = new RowsProviderProvider(rp);
                    }
                    else
                    {
                        NameValueCollection extraParameters = new NameValueCollection();
                        // the collection of relations tell us how to match between the master and the slave
                        foreach (var relation in association.Relations)
                        {
                            // Parameter name comes from the target key, and the value from the
                            // source row's column for the source key. With SourceKey "OrderAgent"
                            // and TargetKey "AgentId", the parameter built from "AgentId" gets the
                            // row's "OrderAgent" value.
                            string sourceMemberName = relationsDictionary[relation.SourceKey];
                            int sourceIndex = fieldsIndex[relation.SourceKey];
                            string extraKeyName;
                            // Even though the client may request OData$/Order?$expand=Agent, the key used for filtering must be given as Order?$filter=Agent_Key in Agent so
                            // we take care of prepending the P_(OD|ODATA)_FKEY.
                            if (queryCached)
                            {
                                extraKeyName = Keys.BuildP_ODATA_KEY(sourceMemberName);
                            }
                            else
                            {
                                extraKeyName = Keys.BuildP_ODATA_FKEY(sourceMemberName);
                            }
                            string extraValue = firstRow[sourceIndex].ToString();
                            extraParameters[extraKeyName] = extraValue;
                        }


                        // Each step replaces both providers, so $filter and $orderby are applied
                        // to every entity along the path and the last step is what gets sent.
                        actions.AddRange(GetActionsToGetData(serviceRootUrl, odp, projectPath, targetItemName, context, extraParameters, out originalRowsProviderProvider, out metadataProvider, model, entitiesTypeInfo));
                        rowsProviderProvider = ManageFilterAndOrderBy(context, originalRowsProviderProvider, metadataProvider, targetItemName);
                    }
                }
                else
                {
                    throw new NotSupportedException("Unsupported segment type [" + current.GetType().FullName + "]");
                }

                // Not advancing here means the entity-set branch already moved onto the next
                // segment, and that segment is handled on the next pass.
                if (asitemName) // usually not the last value
                {
                    queryEnumeratorReturnedHasNext = enumerator.MoveNext();
                }
            }
            }
            catch (Exception)
            {
                // Release any requests waiting on executions this request registered.
                foreach (var pendingAction in actions.OfType<SetPendingExecutionsValueEvent>())
                {
                    pendingAction.Execute(context);
                }
                throw;
            }

            {
                IAction action;
                if (asXml)
                {
                    // $skip and $top from the request are applied while sending. Atom output has
                    // no single-value option.
                    action = new SendAtomData(serviceRootUrl, rowsProviderProvider, metadataProvider, lastNavigation) { Skip= GetSkip(request), Top=GetTop(request)};
                }
                else
                {
                    // JSON output also carries the $callback query value and sends a single item
                    // when the final segment addressed one.
                    action = new SendJsonData(serviceRootUrl, rowsProviderProvider, metadataProvider, lastNavigation, request.QueryString["$callback"]) { Skip = GetSkip(request), Top = GetTop(request), SingleValue = queryCached };
                }
                actions.Add(action);
                // Runs whatever is still queued, including any fetch, store and pending-event
                // actions not run for a navigation, then the send action last.
                ExecuteActions(context, actions);
            }
        }

        /// <summary>
        /// Serves a bare entity set: no key or navigation, no extra parameters, then filter, order
        /// and send as Atom or JSON.
        /// </summary>
        private void ManageEntitySegment(Uri serviceRootUrl, ODataPath odp, string projectPath, string itemName, HttpContext context, Model model, IList<IEntityTypeInfo> entitiesTypeInfo)
        {
            HttpRequest request = context.Request;

            List<IAction> actions = new List<IAction>();
            bool asXml = !AcceptsJson(context.Request);
            IRowsProviderProvider rowsProviderProvider;
            IMetadataProvider metadataProvider;

            // Passing null as extraParameters means the cache key and the export see only the
            // request's own parameters.
            actions.AddRange(GetActionsToGetData(serviceRootUrl, odp, projectPath, itemName, context,null, out rowsProviderProvider, out metadataProvider, model, entitiesTypeInfo));
            string filter = GetFilter(request);
            IRowsProvider2Provider filteredRowsProvider = null;
            if (filter != null)
            {
                filteredRowsProvider = ManageFilter(context,filter, rowsProviderProvider, metadataProvider, itemName);
            }
            else
            {
                filteredRowsProvider = new RowsProvider2ProviderWithRowsProviderProvider(rowsProviderProvider );
            }

            string orderby = GetOrderby(request);
            IRowsProvider2Provider rowsProviderOrdered = null;

            if (orderby != null)
            {
                rowsProviderOrdered = ManageOrderBy(orderby, filteredRowsProvider, metadataProvider, itemName);
            }
            else
            {
                rowsProviderOrdered = filteredRowsProvider;
            }
            IAction action;
            if (asXml)
            {
                action = new SendAtomData(serviceRootUrl, rowsProviderOrdered, metadataProvider, itemName) { Skip = GetSkip(request), Top = GetTop(request) };

            }
            else
            {
                action = new SendJsonData(serviceRootUrl, rowsProviderOrdered, metadataProvider, itemName, request.QueryString["$callback"]) { Skip = GetSkip(request), Top = GetTop(request) };
            }
            actions.Add(action);
            ExecuteActions(context, actions);

        }

        /// <summary>
        /// Sends the $metadata document from the loaded schemas. Unlike the service root, it has no
        /// export fallback and fails while no schema is loaded.
        /// </summary>
        private void ManageMetadataSegment(Uri serviceRootUrl, ODataPath odp, string projectPath, HttpContext context)
        {
            List<IAction> actions = new List<IAction>();
            
            IList<IEntityTypeInfo> entitiesTypeInfo = Global.GlobalData.Schemas.GetEntitiesTypeInfo(NameSpace);
            if (entitiesTypeInfo == null)
            {
                throw new Exception("no metadata available at this time.");
            }
            else
            {
                IMetadataProvider metadataProvider = new MetadataProvider(NameSpace, entitiesTypeInfo);
                actions.Add(new SendXmlMetadata(NameSpace, metadataProvider));
            }
            ExecuteActions(context, actions);
        }
        /// <summary>
        /// If you get it right, no need for $Format=Json... the server side have deprecated it for the Atom format and has defaulted to Json...
        /// http://www.odata.org/2010/09/new-json-format-and-changes-to-the.html
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private bool AcceptsJson(HttpRequest request)
        {


            // An explicit $format wins and is compared ignoring case: "json" gives JSON and "ATOM"
            // gives Atom. Only after that do DisableJson and the Accept header count.
            string formatOption = request.QueryString["$format"];
            if (string.Compare(formatOption, "Json", true) == 0)
            {
                return true;
            }
            else if (string.Compare(formatOption, "Atom", true) == 0)
            {
                return false;
            }

            if (DisableJson)
            {
                return false;
            }
            // A request without an Accept header gets Atom.
            if (request.AcceptTypes == null)
            {
                return false;
            }
            var result = request.AcceptTypes.Where((data) => { return data.StartsWith("application/json", StringComparison.InvariantCultureIgnoreCase) || data.StartsWith("*/*"); }).FirstOrDefault();
            return !(null == result);
        }

        private void UpdateSharedFolderPath()
        {
            ZalviRo.Secure.ProdData.Menus.Menus menus = new ZalviRo.Secure.ProdData.Menus.Menus(_userAndGroups);

            // Resolves the shared-folder item for this menu and id, also returning the item so its
            // display text can be kept.
            var menuItem = GetSharedFolderItemData(out ZalviRo.Secure.ProdData.Menus.Menu.MenuItemInfo item, _userAndGroups, MenuDescription, MenuItemId);
            // Environment variables in the configured path, such as %NAME%, are expanded to their
            // values.
            _sharedFolderPath = Environment.ExpandEnvironmentVariables(menuItem.PhysicalPath);
            _menuItemName = item.Text;
        }

        /// <summary>
        /// Finds the menu item by description and id and returns its shared-folder data, throwing
        /// when the item is of another kind. It is static so that code without a handler instance
        /// can use it.
        /// </summary>
        internal static SECHLPSXLib.ID7MenuSharedFolderItemData GetSharedFolderItemData(out ZalviRo.Secure.ProdData.Menus.Menu.MenuItemInfo item, ZalviRo.Secure.ProdData.UserAndGroups userAndGroups, string menuDescription, int menuItemId)
        {
            ZalviRo.Secure.ProdData.Menus.Menus menus=new ZalviRo.Secure.ProdData.Menus.Menus(userAndGroups);

            // The item is also returned through the out parameter, so callers get both the menu
            // item and its shared-folder interface.
            item = menus.FindMenuItem(menuDescription, menuItemId);

            var menuItem = item.Interface as SECHLPSXLib.ID7MenuSharedFolderItemData;

            if(menuItem==null)
            {
                throw new Exception("Menu Item [" + menuItemId.ToString() + "] in menu [" + menuDescription + "] is not a shared folder, and a shared folder was expected.");
            }
            return menuItem;

        }

        /// <summary>
        /// Static, so one registry is shared by every handler in the process and concurrent
        /// identical requests can find each other. It is accessed only inside the lock in
        /// GetActionsToGetData.
        /// </summary>
        private static PendingExecutions _pendingExecutions = new PendingExecutions();

    }
}
