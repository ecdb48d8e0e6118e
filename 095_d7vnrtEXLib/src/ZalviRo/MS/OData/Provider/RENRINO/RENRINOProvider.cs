/*
 * Maps OData request paths of the form odata/[menu]/[menu item id]/.../[project file].wfv/[item
 * type]/[entity] onto an entity data model, and builds such URIs in the other direction.
 * GetNameSpaceAndEntityName strips the leading segments that the base class reports, then derives
 * a dotted namespace, an entity name and the escaped path prefix that the parser uses. GetModel
 * looks up the entity types of that namespace through the context, and falls back to a fake
 * single-entity model. The Extensions class turns project queries, their result columns and their
 * parameters into entity type infos, field lists, associations and caching settings. It also reads
 * portal settings from project metadata to build service URIs and namespaces.
 */
namespace ZalviRo.MS.OData.Provider.RENRINO
{
    using ZalviRo.Core.Strings;
    using ZalviRo.MS.OData.Metadata;
    using System;
    using System.Runtime.CompilerServices;
    using System.Linq;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using d7vnrtEXLib;
    using ZalviRo.MS.OData.Data.Caching;

    /// <summary>
    /// Adds to the base name pair the escaped path prefix, up to and including the item-type
    /// segment, which is kept for OData parsing.
    /// </summary>
    public class NameSpaceAndEntityName : ZalviRo.MS.OData.Provider.NameSpaceAndEntityName, INameSpaceAndEntityName
    {
        public string PathForODataParser { get; set; }
    }

    public class Provider : ProviderImplHelper, IProvider
    {
        public Provider(IContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns a model for the namespace and entity parsed from the URI. It is the full
        /// namespace model when the entity is found among the context's types, otherwise a model
        /// built around a generated placeholder entity.
        /// </summary>
        protected override Model GetModel(Uri uri)
        {
            var nameSpaceAndEntityName = GetNameSpaceAndEntityName(uri);
            
            // The placeholder is named after the encoded entity name, or "__dummy__" when encoding
            // gives null, as it can for a namespace-only path whose entity name is null.
            var itemDummy = EntityTypeInfo.GenerateFake(EntityTypeInfo.EncodeName(nameSpaceAndEntityName.EntityName) ?? "__dummy__");
            var entityModelDummy = Model.FromEntityTypeInfo(nameSpaceAndEntityName.NameSpace, itemDummy);

            entityModelDummy.SerializeSchema();
            // Keeps the scheme, host, port and query of the request but replaces its path with the
            // trimmed parser prefix.
            var uriForOData = new UriBuilder(uri.Scheme, uri.Host, uri.Port, nameSpaceAndEntityName.PathForODataParser, uri.Query);
            var uriForODataParser = uriForOData.Uri;

            Model entityModel = null;
            IList<IEntityTypeInfo> items = null;            
            try
            {
                // Any exception thrown while looking up or building the full model is caught, so
                // the placeholder model is returned instead.
                items = _context.LookupEntityTypeInfo(nameSpaceAndEntityName.NameSpace);
                var item = items.ToArray().FindEntityTypeInfo(nameSpaceAndEntityName.EntityName, false);
                // The full model covers every entity type in the namespace, not just the requested
                // one, and replaces the placeholder only when the requested name is present.
                if(item != null)
                    entityModelDummy = entityModel = Model.FromEntitiesTypeInfo(nameSpaceAndEntityName.NameSpace, items);
            }
            catch (Exception)
            {
            }

            return entityModelDummy;
        }

        protected override IEdmModel GetEdmModel(Uri uri)
        {
            // A new model is built from the URI on each call.
            var entityModel = this.GetModel(uri);
            var edmModel = entityModel.EdmModel;
            return edmModel;
        }

        public INameSpaceAndEntityName ParseUri(Uri uri)
        {
            var model = this.GetModel(uri);
            return null;
        }

        /// <summary>
        /// Joins length components starting at offset with dots; for instance
        /// ["odata","RENRINO","2308","Demo.wfv"] with offset 1 and length 3 gives "RENRINO.2308.Demo.wfv".
        /// </summary>
        public static string BuildNameSpace(string[] components, int offset, int length)
        {
            var projectAddress = string.Join(".", components, offset, length);
            return projectAddress;
        }
        /// <summary>
        /// Same as the overload below with metadata false, so no "/$metadata" suffix is added.
        /// </summary>
        public static Uri BuildODataURI(string menuAlias, int menuItemId, string relativePath,
            string scheme = "http", string host = "localhost", int port = -1, string root = "CnDOData", tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery,
            bool svcLikeSyntax = true)
        {
            return BuildODataURI(false, menuAlias, menuItemId, relativePath,
            scheme, host, port, root, itemType, svcLikeSyntax);
        }
        public static Uri BuildODataURI(bool metadata, string menuAlias, int menuItemId, string relativePath,
            string scheme = "http", string host = "localhost", int port = -1, string root = "CnDOData", tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery,
            bool svcLikeSyntax = true)
        {
            // Example: root "CnDOData", alias "RENRINO", id 2308, relative path
            // "ODataDemo/Demo.wfv" and item-type number n give
            // "/CnDOData/OData/RENRINO/2308/ODataDemo/Demo.wfv/n".
            var odataPath = "/" + root + "/OData/" + menuAlias + "/" + menuItemId.ToString() + "/" + relativePath + "/" + ((int)itemType).ToString();
            // The ".wfv/1" to ".svc" replacement ignores case and applies only to query items, so
            // "Demo.wfv/1" becomes "Demo.svc".
            if (svcLikeSyntax && itemType == tagZalviRoProjectItemType.ZalviRoPrjItemQuery)
                odataPath = odataPath.Replace(".wfv/1", ".svc", StringComparison.InvariantCultureIgnoreCase);
            if (metadata)
                odataPath += "/$metadata";
            // A port of -1 makes UriBuilder use the default port of the scheme, so the URI carries
            // no explicit port.
            var uriForOData = new UriBuilder(scheme, host, port, odataPath);
            return uriForOData.Uri;
        }

        /// <summary>
        /// Returns null when the path is empty or does not start with "odata". Otherwise it returns
        /// the parsed parts or throws.
        /// </summary>
        private NameSpaceAndEntityName GetNameSpaceAndEntityName(System.Uri uri)
        {
            var numberOfExtraSegments = base.GetNumberOfExtraSegments(uri);

            string uriAbsolutePath;            
            uriAbsolutePath = uri.AbsolutePath;
            // Splits the still-escaped path. This array later supplies the parser prefix, so that
            // prefix keeps the request's escaping.
            var paths = uriAbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            string[] extraSegments;

            // The first numberOfExtraSegments segments, such as a site root, are held apart and
            // put back in front of the parser prefix later.
            extraSegments =
                numberOfExtraSegments > 0
                ? (from data in paths select data)
                    .Take(numberOfExtraSegments)
                    .ToArray()
                : new string[] { };
            paths =
                    numberOfExtraSegments > 0
                    ? (from data in paths select data)
                        .Skip(numberOfExtraSegments)
                        .ToArray()
                    : paths;

            // Names are read from an unescaped copy, so "OData%20Demo.wfv" is matched and used as
            // "OData Demo.wfv".
            uriAbsolutePath = Uri.UnescapeDataString(uriAbsolutePath);
            var components = uriAbsolutePath.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (numberOfExtraSegments > 0)
                components =
                    (from data in components select data)
                        .Skip(numberOfExtraSegments)
                        .ToArray();

            if (components.Length <= 0)
                return null;

            // The "odata" check ignores case, so "OData" (the form BuildODataURI writes) is
            // accepted.
            if (String.Compare(components[0], "odata", StringComparison.InvariantCultureIgnoreCase) != 0)
                return null;

            // This test is case-sensitive and looks at the whole unescaped path.
            if (uriAbsolutePath.Contains(".wfv"))
            {
                // ~~~~~  ~~~~~~~~ ~~~~~~~ ~~~~~~~~~~~~~ ~~~~~~~~ ~~~~~~ ~~~~~~~~~~
                // odata/RENRINO.2308/ODataDemo/OData Demo<.wfv/1>/Demo  Query Serv/[QueryName]
                if (components.Length < 5)
                    throw new Exception("Expecting odata/[Menu]/[SharedFolderMenuItem]/.../[ProjectFile].wfv/[1|2|3]/[QueryName]");
                var project = components[1];
                // int.Parse throws FormatException unless the second segment after "odata" is an
                // integer.
                var sharedFolderId = int.Parse(components[2]);
                // The search starts at the fourth component and stops at the first one that
                // contains ".wfv". j counts how far past that fourth component it is.
                for (int i = 3, j = 0; i < components.Length; i++, j++)
                {
                    if (components[i].Contains(".wfv"))
                    {
                        // Joins components 1 through i+1, which includes the item-type segment.
                        // For [OData, RENRINO, 2308, ODataDemo, Demo.wfv, 1, Orders], i is 4 and
                        // the result is "RENRINO.2308.ODataDemo.Demo.wfv.1".
                        var nameSpace = BuildNameSpace(components, 1, i + 1);
                        // The segment after the .wfv file must exist and be an integer, or this
                        // throws.
                        var itemType = int.Parse(components[i + 1]);

                        string entityName;
                        // Because j is i-3, the test is Length < i+3: the entity name is null when
                        // nothing follows the item-type segment. In the example above the length
                        // is 7, so "Orders" is taken.
                        if (components.Length < 6 + j) // MUST BE SVC-LIKE
                            entityName = null;
                        else
                        {
                            entityName = components[i + 2];

                            // A key predicate is cut off and only the last dotted part is kept, so
                            // "NS.Orders(5)" gives "Orders". Names without "(" keep any dots.
                            var parseIndex = entityName.IndexOf("(");
                            if (0 < parseIndex)
                            {
                                entityName = entityName.Substring(0, parseIndex);
                                var temp = entityName.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                                entityName = temp[temp.Length - 1];
                            }
                        }

                        // Example: extra segments ["CnDOData"] give
                        // "CnDOData/OData/RENRINO/2308/ODataDemo/Demo.wfv/1". With no extra
                        // segments the result starts with "/".
                        var pathForODataParser = (string.Join("/", extraSegments)) + "/" +
                                (string.Join("/", paths, 0, i + 2));
                        var nameSpaceAndEntityName = new NameSpaceAndEntityName()
                        {
                            NameSpace = nameSpace,
                            EntityName = entityName,
                            PathForODataParser = pathForODataParser
                        };

                        return nameSpaceAndEntityName;
                    }
                }
            }
            else
            {
                // ~~~~~  ~~~~~~~~ ~~~~~~~ ~~~~~~~~~~~~~ ~~~~~~~~
                // odata/RENRINO.2308/ODataDemo[/.....(etc.)]/[QueryName]
                if (components.Length < 3)
                    throw new Exception("Expecting odata/[Menu]/[QueryMenuItem]");

                // Paths without ".wfv" end in an exception here, or in the one above when they
                // have fewer than three components.
                throw new NotImplementedException();
            }

            // Reached when no component from the fourth one on contains ".wfv", even though the
            // path does.
            throw new NotImplementedException();
        }
    }
}
namespace ZalviRo.MS.OData.Provider.RENRINO
{
    using ZalviRo.MS.OData.Metadata;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Web;
    using d7vnrtEXLib;
    using ZalviRo.MS.OData.Data.Caching;

    /// <summary>
    /// Helpers that turn project items, query data and parameters into the entity type infos, field
    /// lists, associations and caching settings used by the provider.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// An entity type info that also records the project item type it was built from.
        /// </summary>
        public class EntityTypeInfoWithItemType : EntityTypeInfo, IEntityTypeInfo
        {
            public d7vnrtEXLib.tagZalviRoProjectItemType ItemType { get; set; }
        }

        /// <summary>
        /// Builds the service URI from the WebPortalURL and WebPortalPath metadata values joined
        /// together. It uses the portal's scheme, host and port and keeps none of its query.
        /// </summary>
        public static Uri BuildODataURI(this IZalviRoProject project, tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery, string root = "CnDOData")
        {
            var metaData = project.GetMetaData();

            var webPortalUR = metaData.Get("WebPortalURL");
            var webPortalPath = metaData.Get("WebPortalPath");


            var uri = new Uri(webPortalUR + webPortalPath);
            // ParseQueryString decodes the values, so
            // "__rp=ODataDemo%2fSample+Web+Demonstration.wfv" becomes "ODataDemo/Sample Web
            // Demonstration.wfv".
            var qs = HttpUtility.ParseQueryString(uri.Query);

            var menuAlias = qs["__ma"];
            var menuItemId = qs["__mi"];
            var relativePath = qs["__rp"];
            // Backslashes become slashes so that each folder in the relative path becomes its own
            // URI segment.
            relativePath = relativePath.Replace("\\", "/");

            // Same segment layout as the static BuildODataURI, but without the ".svc" rewrite or
            // the "/$metadata" suffix.
            var serviceAddress = "/" + root + "/OData/" + menuAlias + "/" + menuItemId + "/" + relativePath + "/" + ((int)itemType).ToString();

            var uriForOData = new UriBuilder(uri.Scheme, uri.Host, uri.Port, serviceAddress);
            return uriForOData.Uri;
        }

        /// <summary>
        /// Checks that the portal metadata and its three query keys are present, and throws
        /// ArgumentException naming the first one missing.
        /// </summary>
        public static string GetODataStartNameSpace(this IZalviRoProject project)
        {
            var metaData = project.GetMetaData();

            var webPortalUR = metaData.Get("WebPortalURL");
            if (String.IsNullOrWhiteSpace(webPortalUR))
                throw new ArgumentException("The RENRINO Project metadata does not contain a WebPortalURL entry. (e.g.: http://localhost/dvweb)", "project");

            var webPortalPath = metaData.Get("WebPortalPath");
            if (String.IsNullOrWhiteSpace(webPortalPath))
                throw new ArgumentException("The RENRINO Project metadata does not contain a WebPortalPath entry. (e.g.: ?__ma=RENRINO+Demonstration&__mi=2317&__rp=ODataDemo%2fSample+Web+Demonstration.wfv", "project");

            var webPortalDisplay = metaData.Get("WebPortalDisplay");

            var uri = new Uri(webPortalUR + webPortalPath);
            var qs = HttpUtility.ParseQueryString(uri.Query);

            if (String.IsNullOrWhiteSpace(qs["__ma"]))// Menu Alias
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not Menu Alias (__ma) entry. (" + webPortalPath + ")", "project");

            if (String.IsNullOrWhiteSpace(qs["__mi"]))// Menu Item ID
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not Menu Item ID (__mi) entry. (" + webPortalPath + ")", "project");

            if (String.IsNullOrWhiteSpace(qs["__rp"]))// Realitve Path
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not relative path to the project (__rp) entry. (" + webPortalPath + ")", "project");

            // Example:
            // "__ma=RENRINO+Demonstration&__mi=2317&__rp=ODataDemo%2fSample+Web+Demonstration.wfv"
            // gives "RENRINO Demonstration.2317.ODataDemo.Sample Web Demonstration.wfv".
            var nameSpace = qs["__ma"] + "." + qs["__mi"] + "." + qs["__rp"].Replace("/", ".");

            return nameSpace;
        }

        public static IDictionary<string, IZalviRoParameter> ToMapParam(this IZalviRoParameters parameters, bool caseSensitive = false)
        {
            // Name lookup ignores case by default. Null parameters give an empty map.
            var dict = new Dictionary<string, IZalviRoParameter>(caseSensitive ? StringComparer.InvariantCulture : StringComparer.InvariantCultureIgnoreCase);
            if (parameters != null)
            {
                // When two parameters share a name under the chosen comparer, the later one wins.
                foreach (IZalviRoParameter item in parameters)
                    dict[item.Name] = item;
            }
            return dict;
        }

        /// <summary>
        /// Builds associations from the parameters, keyed by association name, with entityName as
        /// the default source entity.
        /// </summary>
        public static IDictionary<string, Association> ToAssociations(this IZalviRoParameters parameters, string defaultSourceEntityName = null)
        {
            var associations = new Dictionary<string, Association>();
            // The map is built with case-insensitive names, so parameters differing only in case
            // reach the parser once.
            var items = parameters.ToMapParam();
            foreach (var item in items)
            {
                var key = item.Key;

                // Values that are not strings are passed on as null.
                string value = item.Value.Value as string;

                string associationName;
                // Entries for which the parser returns null are skipped. If an association name
                // repeats, the last one is kept.
                var association = RENRINO.Metadata.Keys.ParseP_ODATA_ASSOCIATION(key, value, out associationName, defaultSourceEntityName);
                if (association != null)
                    associations[associationName] = association;
            }
            return associations;
        }

        /// <summary>
        /// Lists the project's queries and reports as rows of item-type number and name.
        /// </summary>
        public static DataTable ToDataTable(this IZalviRoProject project)
        {
            var table = new DataTable("items");
            table.Columns.Add("Type", typeof(int));
            table.Columns.Add("Name", typeof(string));

            foreach (IZalviRoPrjItemQueryBase item in project.Queries)
                table.Rows.Add((int)tagZalviRoProjectItemType.ZalviRoPrjItemQuery, item.Name);

            foreach (IZalviRoPrjItemReport item in project.Reports)
                table.Rows.Add((int)tagZalviRoProjectItemType.ZalviRoPrjItemReport, item.Name);

            // ToTable copies the sorted view, so the returned table's rows are ordered by type,
            // then by name.
            table.DefaultView.Sort = "Type, Name";
            table = table.DefaultView.ToTable();

            return table;
        }

        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoProject project, d7vnrtEXLib.tagZalviRoProjectItemType itemType, string itemName, bool ignoreIDS_SQL_RUN_NOSELECTEDFIELD = false, bool enableAssociations = true)
        {
            switch (itemType)
            {
                // Query and DDI SQL items are both looked up in the Queries collection. Any other
                // item type throws.
                case d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery:
                case d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemDDISql:
                    return project.Queries.ToEntityTypeInfo(itemName, ignoreIDS_SQL_RUN_NOSELECTEDFIELD, enableAssociations);
                default:
                    throw new NotImplementedException("Not currently implemented for items of type [" + itemType + "].");
            }
        }
        /// <summary>
        /// Items that are not IZalviRoPrjItemQueryBase are yielded as null, not skipped.
        /// </summary>
        public static IEnumerable<IZalviRoPrjItemQueryBase> AsEnumerable(this IZalviRoQueryItems queries)
        {
            foreach (var item in queries)
            {
                var query = item as IZalviRoPrjItemQueryBase;
                yield return query;
            }
        }
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoQueryItems queries, string queryName, bool ignoreIDS_SQL_RUN_NOSELECTEDFIELD = false, bool enableAssociations = true)
        {
            // Looks the query up by name through the collection's indexer.
            var query = queries[queryName];
            return query.ToEntityTypeInfo(ignoreIDS_SQL_RUN_NOSELECTEDFIELD, enableAssociations);
        }
        /// <summary>
        /// Builds the entity type from the query's result columns. With enableAssociations it also
        /// uses the query's parameters for key fields and associations.
        /// </summary>
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoPrjItemQueryBase query, bool ignoreIDS_SQL_RUN_NOSELECTEDFIELD = false, bool enableAssociations = true)
        {

            var sql = query.GetData2(true);
            var data = sql.Data;

            IZalviRoParameters queryParameters;
            if (enableAssociations)
            {
                try
                {
                    queryParameters = query[0]; //throws empty parameters when no parameters found in query
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // The COM error is ignored only when the flag is set, the HResult matches this
                    // code, and the error comes from the query interface's Parameters getter. Any
                    // other error is rethrown.
                    var isIgnoredError =
                        ignoreIDS_SQL_RUN_NOSELECTEDFIELD && ex.HResult == -2147220640
                        && (ex.TargetSite.DeclaringType == typeof(IZalviRoPrjItemQueryBase) || ex.TargetSite.DeclaringType.IsSubclassOf(typeof(IZalviRoPrjItemQueryBase)))
                        && ex.TargetSite.Name == "get_Parameters";
                    if (!isIgnoredError)
                        throw;
                    // With the error ignored, the entity is built as if the query had no
                    // parameters.
                    queryParameters = null;
                }
            }
            else
                queryParameters = null;

            // The result is tagged as a query item whatever item type the caller started from.
            var entityInfo = data.ToEntityTypeInfo(d7vnrtEXLib.tagZalviRoProjectItemType.ZalviRoPrjItemQuery, query.Name, queryParameters);
            return entityInfo;
        }
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoData data, d7vnrtEXLib.tagZalviRoProjectItemType itemType, string entityName, IZalviRoParameters parameters = null)
        {
            IDictionary<string, Association> associations;
            var fieldInfoList = data.ToFieldInfoList(entityName, out associations, parameters);
            // CreationTimeUTC is stamped with the current UTC time at build time.
            var entityTypeInfo = new EntityTypeInfoWithItemType()
            {
                ItemType = itemType,
                Name = entityName,
                Fields = fieldInfoList,
                Associations = associations, 
                CreationTimeUTC = DateTime.UtcNow, 
            };
            return entityTypeInfo;
       }

        /// <summary>
        /// Maps the query's cache settings. Mode 0 is NoCaching and mode 2 is NoExpiration. Mode 1
        /// picks seconds, minutes or hours from delay unit 0, 1 or 2. Any other value throws
        /// ArgumentException.
        /// </summary>
        public static CachingBehaviorMode GetCachingBehaviorMode(this IZalviRoPrjItemQueryBase query)
        {
            var colGetMode = query.ODataCacheMode;
            CachingBehaviorMode mode;
            switch(colGetMode)
            {
                case 0: mode = CachingBehaviorMode.NoCaching; break;
                case 1:
                    var colGetModeDelayUnit = query.ODataCacheDelayUnit;
                    switch (colGetModeDelayUnit)
                    {
                        case 0: mode = CachingBehaviorMode.Seconds; break;
                        case 1: mode = CachingBehaviorMode.Minutes; break;
                        case 2: mode = CachingBehaviorMode.Hours; break;
                        default: throw new ArgumentException("Unknown ODataCacheDelayUnit [" + colGetModeDelayUnit + "] in query [" + query.Name + "].");
                    }
                    break;
                case 2: mode = CachingBehaviorMode.NoExpiration; break;
                default: throw new ArgumentException("Unknown ODataCacheMode [" + colGetMode + "] in query [" + query.Name + "].");
            }
            return mode;
        }
        public static CachingBehavior GetCachingBehavior(this IZalviRoPrjItemQueryBase query)
        {
            var colGetMode = query.GetCachingBehaviorMode();
            // The delay is copied whatever the mode. For example, mode 1, unit 1 and delay 5 give
            // Minutes with a value of 5.
            var cachingBehavior = new CachingBehavior() { Mode = colGetMode, Value = query.ODataCacheDelay, };
            return cachingBehavior;
        }

        /// <summary>
        /// Produces one field per result column, in column order. Associations are returned through
        /// the out parameter.
        /// </summary>
        public static IList<IFieldInfo> ToFieldInfoList(this IZalviRoData data, string entityName, out IDictionary<string, Association> associations, IZalviRoParameters parameters = null)
        {
            associations = parameters.ToAssociations(entityName);
            var dict = parameters.ToMapParam();
            var fieldInfoList = new List<IFieldInfo>();
            var columns = data.Columns;
            foreach (var column in columns.AsEnumerable())
            {
                IFieldInfo fieldInfo;

                // A column becomes a key field when the parameter map, which ignores case, holds
                // the key name built from its heading.
                if (dict.ContainsKey(RENRINO.Metadata.Keys.BuildP_ODATA_KEY(column.Heading)))
                {
                    // The column's numeric type is cast straight to the DDI type enum. Every
                    // field, key or not, is marked nullable.
                    fieldInfo = new KeyFieldInfo()
                    {
                        Name = column.Heading,
                        DdiType = (DDIXLib.DDI_DataTypes)column.Type,
                        Length = column.Length,
                        Scale = column.Decimal,
                        Nullable = true,
                    };
                }
                else
                    fieldInfo = new FieldInfo()
                    {
                        Name = column.Heading,
                        DdiType = (DDIXLib.DDI_DataTypes)column.Type,
                        Length = column.Length,
                        Scale = column.Decimal,
                        Nullable = true,
                    };

                fieldInfoList.Add(fieldInfo);
            }
            return fieldInfoList;
        }
        /// <summary>
        /// Indexes the columns from 0 to Count-1. Count is read once, before the loop.
        /// </summary>
        public static IEnumerable<IZalviRoColumn> AsEnumerable(this IZalviRoColumns columns)
        {
            var count = columns.Count;
            for (int i = 0; i < count; i++)
            {
                var column = columns[i];
                yield return column;
            }
        }
    }
}
namespace ZalviRo.MS.OData.Provider.RENRINO.Metadata
{
    using ZalviRo.MS.OData.Metadata;
    using d7vnrtEXLib;

    /// <summary>
    /// Contract for storing or removing the named items of one project item type in a schema
    /// collection.
    /// </summary>
    public interface ISchema
    {
        void Store(ISchemas schemas, IZalviRoProject project, d7vnrtEXLib.tagZalviRoProjectItemType itemType, string[] items, EntityFlags[] entitiesFlags, ZalviRo.MS.OData.Data.Caching.ICachingBehavior[] cachingBehaviors, string oDataStartNameSpace = null);
        void Remove(ISchemas schemas, IZalviRoProject project, d7vnrtEXLib.tagZalviRoProjectItemType itemType, string[] items, string oDataStartNameSpace = null);
    }
}
