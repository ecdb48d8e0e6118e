/*
 * Turns a project's metadata and query items into the inputs the OData layer needs. BuildODataURI
 * and GetODataStartNameSpace both join WebPortalURL and WebPortalPath into one URI and take the
 * __ma, __mi and __rp query values from it. The ToEntityTypeInfo overloads chain from project to
 * query collection to single query to its data. Along that chain the query's result columns become
 * field infos, its parameters mark key fields and supply associations through Keys, and its XML
 * supplies the modification time. GetCachingBehavior maps the query's numeric cache settings onto
 * CachingBehavior.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Data;
using System.Xml;
using System.Globalization;
using System.Runtime.InteropServices;
using d7vnrtEXLib;
using ZalviRo.Core.Strings;
using ZalviRo.MS.OData.Metadata;
using ZalviRo.MS.OData.Providers.Memory;
using ZalviRo.MS.OData.Data;
using ZalviRo.MS.OData.Data.Caching;
using DDIXLib;
using ZalviRo.MS.OData.Provider.RENRINO.Metadata;

namespace ZalviRo.MS.OData.Provider.RENRINO
{
    public static class Extensions
    {
        /// <summary>
        /// HResult compared against a COMException's HResult in IsNoSelectedFieldOnGetParameters,
        /// so ToEntityTypeInfo can go on without parameters when asked to.
        /// </summary>
        private const int IDS_SQL_RUN_NOSELECTEDFIELD = -2147220640;

        /// <summary>
        /// Keeps only the scheme, host and port of the portal URI and builds the path
        /// /root/OData/ma/mi/rp/itemType, with the item type written as its number. With the
        /// expected URL in the comment below, the path becomes /CnDOData/OData/RENRINO
        /// ODataDemo/5/Behavioral_Demonstration/Behavioral_Demonstration_admin.wfv/ followed by
        /// that number. None of the entries are checked here, and if __rp is absent the Replace
        /// call throws NullReferenceException.
        /// </summary>
        public static Uri BuildODataURI(this IZalviRoProject project, tagZalviRoProjectItemType itemType = tagZalviRoProjectItemType.ZalviRoPrjItemQuery, string root = "CnDOData")
        {
            ZalviRoMetaDataXO metaData = project.GetMetaData();
            //Expecting: http://localhost/dvweb/servlet/wfhtml?__ma=RENRINO%20ODataDemo&__mi=5&__rp=Behavioral_Demonstration%2FBehavioral_Demonstration_admin.wfv
            string scheme2Host = metaData.Get("WebPortalURL");
            string relPathAndQueryString = metaData.Get("WebPortalPath");
            Uri webPortalUri = new Uri(scheme2Host + relPathAndQueryString);
            NameValueCollection nvc = HttpUtility.ParseQueryString(webPortalUri.Query);
            var ma = nvc["__ma"];
            var mi = nvc["__mi"];
            // Backslashes in rp become '/', so each folder of the relative path is its own URL
            // segment.
            var rp = nvc["__rp"].Replace("\\", "/");
            var path = "/" + root + "/OData/" + ma + "/" + mi + "/" + rp + "/" + ((int)itemType).ToString();
            UriBuilder uriBuilder = new UriBuilder(webPortalUri.Scheme, webPortalUri.Host, webPortalUri.Port, path);

            return uriBuilder.Uri;
        }

        /// <summary>
        /// Produces "ma.mi.rp" with each '/' in rp turned into '.'. For example, the WebPortalPath
        /// shown in the message below gives "RENRINO Demonstration.2317.ODataDemo.Sample Web
        /// Demonstration.wfv", because ParseQueryString decodes '+' and %2f. Each required entry
        /// that is missing or blank throws ArgumentException naming "project".
        /// </summary>
        public static string GetODataStartNameSpace(this IZalviRoProject project)
        {
            ZalviRoMetaDataXO metaData = project.GetMetaData();
            var webPortalURL = metaData.Get("WebPortalURL");
            if (String.IsNullOrWhiteSpace(webPortalURL))
            {
                throw new ArgumentException("The RENRINO Project metadata does not contain a WebPortalURL entry. (e.g.: http://localhost/dvweb)", "project");
            }
            var webPortalPath = metaData.Get("WebPortalPath");
            if (String.IsNullOrWhiteSpace(webPortalPath))
            {
                throw new ArgumentException("The RENRINO Project metadata does not contain a WebPortalPath entry. (e.g.: ?__ma=RENRINO+Demonstration&__mi=2317&__rp=ODataDemo%2fSample+Web+Demonstration.wfv", "project");
            }
            var webPortalDisplay = metaData.Get("WebPortalDisplay");

            Uri webPortalUri = new Uri(webPortalURL + webPortalPath);
            NameValueCollection nvc = HttpUtility.ParseQueryString(webPortalUri.Query);
            if (String.IsNullOrWhiteSpace(nvc["__ma"]))
            {
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not Menu Alias (__ma) entry. (" + webPortalPath + ")", "project");
            }
            if (String.IsNullOrWhiteSpace(nvc["__mi"]))
            {
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not Menu Item ID (__mi) entry. (" + webPortalPath + ")", "project");
            }
            if (String.IsNullOrWhiteSpace(nvc["__rp"]))
            {
                throw new ArgumentException("The RENRINO Project WebPortalPath query string does not relative path to the project (__rp) entry. (" + webPortalPath + ")", "project");
            }
            return nvc["__ma"] + "." + nvc["__mi"] + "." + nvc["__rp"].Replace("/", ".");
        }

        /// <summary>
        /// Builds a name-to-parameter lookup that ignores case unless caseSensitive is set, using
        /// invariant-culture comparison. A null parameters argument gives an empty map, which lets
        /// ToAssociations and ToFieldInfoList run for queries that have no parameters. When two
        /// names match under the comparer, the later parameter replaces the earlier one.
        /// </summary>
        public static IDictionary<string, IZalviRoParameter> ToMapParam(this IZalviRoParameters parameters, bool caseSensitive = false)
        {
            var map = new Dictionary<string, IZalviRoParameter>(caseSensitive ? StringComparer.InvariantCulture : StringComparer.InvariantCultureIgnoreCase);

            if (parameters != null)
            {
                foreach (var item in parameters)
                {
                    var param = item as IZalviRoParameter;
                    map[param.Name] = param;
                }
            }
            return map;
        }


        /// <summary>
        /// Passes every parameter's name and value to Keys.ParseP_ODATA_ASSOCIATION and keeps only
        /// those that produce an association, keyed by the text after the association prefix.
        /// defaultSourceEntityName fills in the source entity when a value leaves it out. The
        /// result map uses the default case-sensitive comparer, but names that differ only in case
        /// have already collapsed in ToMapParam.
        /// </summary>
        public static IDictionary<string, ZalviRo.MS.OData.Metadata.Association> ToAssociations(this IZalviRoParameters parameters, string defaultSourceEntityName = null)
        {
            var map = new Dictionary<string, ZalviRo.MS.OData.Metadata.Association>();
            foreach (var item in parameters.ToMapParam())
            {
                var paramName = item.Key;
                string associationValue = item.Value.Value;
                string associationName;
                var association = Keys.ParseP_ODATA_ASSOCIATION(paramName, associationValue, out associationName, defaultSourceEntityName);
                if (association != null)
                {
                    map[associationName] = association;
                }
            }
            return map;
        }
        /// <summary>
        /// Lists queries with Type 1 and reports with Type 2, then sorts on "Type, Name" through
        /// the default view and copies the view out with ToTable. As a result all queries come
        /// before all reports, and each group is in name order.
        /// </summary>
        public static System.Data.DataTable ToDataTable(this IZalviRoProject project)
        {
            var result = new System.Data.DataTable("items");
            result.Columns.Add("Type", typeof(int));
            result.Columns.Add("Name", typeof(string));
            foreach (IZalviRoPrjItemQueryBase item in project.Queries)
            {
                result.Rows.Add(1, item.Name);
            }
            foreach (IZalviRoPrjItemReport item in project.Reports)
            {
                result.Rows.Add(2, item.Name);
            }
            DataView view = result.DefaultView;
            view.Sort = "Type, Name";
            result = view.ToTable();
            return result;
        }



        /// <summary>
        /// The entity type info together with the project item type it was built from.
        /// </summary>
        public class EntityTypeInfoWithItemType : EntityTypeInfo
        {
            public tagZalviRoProjectItemType ItemType { get; set; }
        }

        /// <summary>
        /// Handles only the query and DDI SQL item types, and both go through project.Queries. The
        /// returned ItemType is always ZalviRoPrjItemQuery, because the single-query overload sets
        /// it. Any other item type throws NotImplementedException.
        /// </summary>
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoProject project, tagZalviRoProjectItemType itemType, string itemName, bool ignoreIDS_SQL_RUN_NOSELECTEDFIELD = false, bool enableAssociations = true)
        {
            if (itemType == tagZalviRoProjectItemType.ZalviRoPrjItemQuery ||
                itemType == tagZalviRoProjectItemType.ZalviRoPrjItemDDISql)
            {
                return ToEntityTypeInfo(project.Queries, itemName, ignoreIDS_SQL_RUN_NOSELECTEDFIELD, enableAssociations);
            }
            throw new NotImplementedException("Not currently implemented for items of type [" + itemType.ToString() + "].");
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
            return ToEntityTypeInfo(queries[queryName], ignoreIDS_SQL_RUN_NOSELECTEDFIELD, enableAssociations);
        }
        /// <summary>
        /// Reads the query's data with GetData2(true), its parameters only when enableAssociations
        /// is set, and its modification time from the item XML. It then passes these to the
        /// IZalviRoData overload, which tags the result as a query.
        /// </summary>
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoPrjItemQueryBase query, bool ignoreIDS_SQL_RUN_NOSELECTEDFIELD = false, bool enableAssociations = true)
        {
            var data = query.GetData2(true).Data;
            IZalviRoParameters parameters;
            if (enableAssociations)
            {
                try
                {
                    // The parameter set is read through the query's indexer with 0. A COMException
                    // here is swallowed only when the caller set ignoreIDS_SQL_RUN_NOSELECTEDFIELD
                    // and IsNoSelectedFieldOnGetParameters matches. In that case the entity is
                    // built with no key fields and no associations, and every other COMException
                    // is rethrown with its stack intact.
                    parameters = query[0];
                }
                catch (COMException ex)
                {
                    if (!ignoreIDS_SQL_RUN_NOSELECTEDFIELD || !IsNoSelectedFieldOnGetParameters(ex))
                    {
                        throw;
                    }
                    parameters = null;
                }
            }
            else
            {
                parameters = null;
            }
            var queryXml = query.GetXML();
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml(queryXml);
            var modificationTime = GetModificationTime(doc);
            return data.ToEntityTypeInfo(tagZalviRoProjectItemType.ZalviRoPrjItemQuery, query.Name, modificationTime, parameters);
        }

        /// <summary>
        /// Three checks in order: the HResult must equal IDS_SQL_RUN_NOSELECTEDFIELD, the throwing
        /// member's declaring type must be IZalviRoPrjItemQueryBase or derive from it, and that
        /// member must be the Parameters property getter.
        /// </summary>
        private static bool IsNoSelectedFieldOnGetParameters(COMException ex)
        {
            if (ex.HResult != IDS_SQL_RUN_NOSELECTEDFIELD)
            {
                return false;
            }
            var declaringType = ex.TargetSite.DeclaringType;
            if (declaringType != typeof(IZalviRoPrjItemQueryBase) && !declaringType.IsSubclassOf(typeof(IZalviRoPrjItemQueryBase)))
            {
                return false;
            }
            return ex.TargetSite.Name == "get_Parameters";
        }

        /// <summary>
        /// A missing /document/prjitem/modification node gives default(DateTime). A present node
        /// must match "yyyy/MM/dd HH:mm:ss" exactly under the invariant culture, or ParseExact
        /// throws FormatException.
        /// </summary>
        private static DateTime GetModificationTime(System.Xml.XmlDocument doc)
        {
            var node = doc.SelectSingleNode("/document/prjitem/modification");
            if (node == null)
            {
                return default(DateTime);
            }
            return DateTime.ParseExact(node.InnerText, "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// CreationTimeUTC is stamped with the current UTC time at build, apart from
        /// QueryModificationTime, which comes from the query itself.
        /// </summary>
        public static EntityTypeInfoWithItemType ToEntityTypeInfo(this IZalviRoData data, tagZalviRoProjectItemType itemType, string entityName, DateTime queryModificationTime, IZalviRoParameters parameters = null)
        {
            IDictionary<string, ZalviRo.MS.OData.Metadata.Association> associations;
            var fields = data.ToFieldInfoList(entityName, out associations, parameters);
            return new EntityTypeInfoWithItemType
            {
                ItemType = itemType,
                Name = entityName,
                Fields = fields,
                Associations = associations,
                CreationTimeUTC = DateTime.UtcNow,
                QueryModificationTime = queryModificationTime,
            };
        }

        /// <summary>
        /// ODataCacheMode 0 gives NoCache and 2 gives CreateOnce. Mode 1 reads ODataCacheDelayUnit,
        /// where 0 means seconds, 1 minutes and 2 hours. Any other number in either property throws
        /// ArgumentException naming the query.
        /// </summary>
        public static CachingBehaviorMode GetCachingBehaviorMode(this IZalviRoPrjItemQueryBase query)
        {
            var mode = query.ODataCacheMode;
            switch (mode)
            {
                case 0:
                    return CachingBehaviorMode.NoCache;
                case 1:
                    var delay = query.ODataCacheDelayUnit;
                    switch (delay)
                    {
                        case 0:
                            return CachingBehaviorMode.DelaySeconds;
                        case 1:
                            return CachingBehaviorMode.DelayMinutes;
                        case 2:
                            return CachingBehaviorMode.DelayHours;
                        default:
                            throw new ArgumentException("Unknown ODataCacheDelayUnit [" + delay.ToString() + "] in query [" + query.Name + "].");
                    }
                case 2:
                    return CachingBehaviorMode.CreateOnce;
                default:
                    throw new ArgumentException("Unknown ODataCacheMode [" + mode.ToString() + "] in query [" + query.Name + "].");
            }
        }

        /// <summary>
        /// Value is always ODataCacheDelay, so it is filled in even when the mode is NoCache or
        /// CreateOnce.
        /// </summary>
        public static CachingBehavior GetCachingBehavior(this IZalviRoPrjItemQueryBase query)
        {
            var mode = GetCachingBehaviorMode(query);
            return new CachingBehavior
            {
                Mode = mode,
                Value = query.ODataCacheDelay,
            };
        }

        /// <summary>
        /// Associations are parsed with entityName as the default source entity. A column becomes a
        /// KeyFieldInfo when a parameter named P_ZALVIRO_KEY_ plus the encoded heading exists; the
        /// parameter's value is not read, only its presence. For example, a column headed
        /// CustomerID is a key if the map holds BuildP_ODATA_KEY("CustomerID"), matched without
        /// regard to case. Every field is nullable, and the list keeps the column order.
        /// </summary>
        public static IList<IFieldInfo> ToFieldInfoList(
            this IZalviRoData data,
            string entityName,
            out IDictionary<string, ZalviRo.MS.OData.Metadata.Association> associations,
            IZalviRoParameters parameters = null
            )
        {
            associations = parameters.ToAssociations(entityName);
            var mapParam = parameters.ToMapParam();
            var list = new List<IFieldInfo>();
            var cols = data.Columns;
            foreach (IZalviRoColumn column in data.Columns.AsEnumerable())
            {
                FieldInfo fieldInfo;
                if (mapParam.ContainsKey(Keys.BuildP_ODATA_KEY(column.Heading)))
                {
                    fieldInfo =
                        new KeyFieldInfo
                        {
                            Name = column.Heading,
                            DdiType = (DDI_DataTypes)column.Type,
                            Length = column.Length,
                            Scale = column.Decimal,
                            Nullable = true,
                        };
                }
                else
                {
                    fieldInfo = new FieldInfo
                    {
                        Name = column.Heading,
                        DdiType = (DDI_DataTypes)column.Type,
                        Length = column.Length,
                        Scale = column.Decimal,
                        Nullable = true,
                    };
                }
                list.Add(fieldInfo);
            }

            return list;
        }
        /// <summary>
        /// Count is read once, and indexing runs from 0 to Count - 1. Items that are not
        /// IZalviRoColumn are yielded as null.
        /// </summary>
        public static IEnumerable<IZalviRoColumn> AsEnumerable(this IZalviRoColumns columns)
        {
            var count = columns.Count;
            for (int i = 0; i < count; i++)
            {
                var column = columns[i] as IZalviRoColumn;
                yield return column;
            }
        }

    }
}
